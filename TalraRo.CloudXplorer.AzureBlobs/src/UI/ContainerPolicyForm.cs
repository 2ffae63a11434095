/*
 * Shows a dialog that lists a container's shared access policies as checkable rows, of which at
 * most one stays checked. The form creates a controller that owns the model. It mirrors the
 * model's BindingList into the ListView through the list's ListChanged event: a Reset rebuilds
 * every row, and add, change and delete events edit one row by index. On load the form either
 * redraws the policies it was given or fetches them from the container. Checking a row unchecks
 * the others, records that policy as the model's SelectedPolicy and updates the OK button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using Container = TalraRo.CloudXplorer.AzureBlobs.Infrastructure.Container;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal partial class ContainerPolicyForm : Form
    {
        public ContainerPolicyController Controller { get; private set; }

        public ContainerPolicyForm(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Container container)
        {
            this.InitializeComponent();

            FormHelper.Init(this);

            this.Controller = new ContainerPolicyController(policies, selectedPolicy, container);
            // Every case relies on ListView row indexes matching BindingList indexes. The handler
            // is attached after the model constructor has already raised its Reset, which is why
            // the Load handler resets again.
            this.Controller.Model.AllPolicies.ListChanged += (sender, e) =>
            {
                BindingList<SharedAccessPolicy> list = (BindingList<SharedAccessPolicy>)sender;
                switch (e.ListChangedType)
                {
                    // Reset comes from SetAllPolicies after its bulk add, from ResetBindings in
                    // the Load handler, and from BindingList.Clear during a refresh.
                    case ListChangedType.Reset:
                        this.BindModel(this.Controller.Model);
                        break;
                    case ListChangedType.ItemAdded:
                        this.AddListViewItem(list[e.NewIndex]);
                        break;
                    case ListChangedType.ItemChanged:
                        this.ChangeListViewItem(e.NewIndex, list[e.NewIndex]);
                        break;
                    case ListChangedType.ItemDeleted:
                        this.listView.Items.RemoveAt(e.NewIndex);
                        break;
                }
            };
        }

        protected override void CreateHandle()
        {
            base.CreateHandle();

            // Theme setup runs only after base.CreateHandle, so the ListView's native window
            // already exists.
            ListViewHelper.SetupTheme(this.listView);
        }

        private void ChangeListViewItem(int index, SharedAccessPolicy policy)
        {
            this.ChangeListViewItem(this.listView.Items[index], policy);
        }

        /// <summary>
        /// Rows must already have three subitems. Tag keeps the policy so that listView_ItemChecked
        /// can read it back. Times are shown in local time in the general "G" format. When a time
        /// is absent its subitem text is not touched, so a new row leaves it empty.
        /// </summary>
        private void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy)
        {
            lv.Tag = policy;
            lv.Text = policy.Id;
            if (policy.StartTime.HasValue)
            {
                lv.SubItems[1].Text = policy.StartTime.Value.ToLocalTime().ToString("G");
            }
            if (policy.ExpiryTime.HasValue)
            {
                lv.SubItems[2].Text = policy.ExpiryTime.Value.ToLocalTime().ToString("G");
            }
            lv.SubItems[3].Text = policy.Permissions.ToString();
        }

        /// <summary>
        /// Rows are rebuilt inside BeginUpdate/EndUpdate so the control repaints once. Checking the
        /// matching row afterwards fires listView_ItemChecked, which unchecks other rows and
        /// assigns SelectedPolicy again from that row's Tag.
        /// </summary>
        private void BindModel(ContainerPolicyModel model)
        {
            this.listView.BeginUpdate();
            try
            {
                this.listView.Items.Clear();

                foreach (SharedAccessPolicy policy in model.AllPolicies)
                {
                    this.AddListViewItem(policy);
                }

                if (this.Controller.Model.SelectedPolicy != null)
                {
                    for (int i = 0; i < model.AllPolicies.Count; i++)
                    {
                        if (this.Controller.Model.SelectedPolicy.Equals(model.AllPolicies[i]))
                        {
                            this.listView.Items[i].Checked = true;
                        }
                    }
                }
            }
            finally
            {
                this.listView.EndUpdate();
            }
        }

        private void AddListViewItem(SharedAccessPolicy policy)
        {
            // The four empty strings create the item text plus subitems 1 to 3, which
            // ChangeListViewItem indexes directly.
            ListViewItem lv = new ListViewItem(new string[] { string.Empty, string.Empty, string.Empty, string.Empty });
            this.ChangeListViewItem(lv, policy);
            this.listView.Items.Add(lv);
        }

        private void EnableOkButton()
        {
            // Because listView_ItemChecked keeps at most one row checked, OK is enabled exactly
            // when one row is checked.
            this.okButton.Enabled = this.listView.Items.Count > 0 && this.listView.CheckedIndices.Count > 0;
        }

        private void ContainerPolicyForm_Load(object sender, EventArgs e)
        {
            // With no policies supplied, the form fetches them. Otherwise ResetBindings replays
            // the Reset that the constructor raised before the handler existed, so the rows get
            // drawn.
            if (this.Controller.Model.AllPolicies.Count == 0)
            {
                this.refreshButton_Click(sender, e);
            }
            else
            {
                this.Controller.Model.AllPolicies.ResetBindings();
            }
        }

        /// <summary>
        /// Both buttons stay disabled while loading. Clear raises a Reset, which empties the
        /// ListView through BindModel. The IsDisposed checks cover the dialog being closed during
        /// the await. On failure an error box is shown and OK stays disabled.
        /// </summary>
        private async void refreshButton_Click(object sender, EventArgs e)
        {
            this.okButton.Enabled = false;
            this.refreshButton.Enabled = false;
            this.Controller.Model.AllPolicies.Clear();
            this.Cursor = Cursors.WaitCursor;
            try
            {
                await this.Controller.LoadPoliciesAsync(this.Controller.Model.Container);
                if (!this.IsDisposed) this.EnableOkButton();
            }
            catch (Exception ex)
            {
                if (this.IsDisposed) return;
                TaskDialogMessageBox.Show(this, string.Format(Error.CannotRetrieveContainerPermissions, ExceptionHelper.GetExceptionMessage(ex)), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (!this.IsDisposed)
                {
                    this.Cursor = Cursors.Default;
                    this.refreshButton.Enabled = true;
                }
            }
        }

        private void listView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // listView.Tag serves as a reentrancy flag. Unchecking the other rows raises
            // ItemChecked again, and those nested calls return here at once. Example: with A
            // checked, the user checks B. The nested event for A is ignored, and SelectedPolicy
            // becomes B.
            if (this.listView.Tag != null) return;
            this.listView.Tag = new object();
            try
            {
                for (int i = 0; i < this.listView.Items.Count; i++)
                {
                    if (!ReferenceEquals(e.Item, this.listView.Items[i]))
                    {
                        this.listView.Items[i].Checked = false;
                    }
                }
                if (e.Item.Checked)
                {
                    this.Controller.Model.SelectedPolicy = (SharedAccessPolicy)e.Item.Tag;
                }
                else
                {
                    this.Controller.Model.SelectedPolicy = null;
                }
                this.EnableOkButton();
            }
            finally
            {
                this.listView.Tag = null;
            }
        }
    }
}
