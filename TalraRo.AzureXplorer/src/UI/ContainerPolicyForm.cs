/*
 * Shows a blob container's shared access policies in a checkbox list and lets the user pick at
 * most one. The form creates a ContainerPolicyController and mirrors its model's AllPolicies
 * binding list into the list view through a ListChanged handler: a reset rebuilds every row, while
 * an add, change or delete touches the one row at the same index. Loading starts in the Load
 * handler when the list is empty. Checking a row unchecks the others and sets the model's selected
 * policy, and that selection decides whether OK is enabled. TablePolicyModel holds a table name,
 * its account, a policy list and a selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VSXtra;
using VSXtra.Shell;
using TalraRo.AzureXplorer.Services;
using BlobService = TalraRo.AzureXplorer.Services.BlobService;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.UI
{
    [System.Reflection.Obfuscation(Feature="properties renaming")]
    class TablePolicyModel
    {
        public IStorageAccount StorageAccount { get; private set; }
        public string TableName { get; private set; }

        public SharedAccessPolicy SelectedPolicy { get; set; }
        public BindingList<SharedAccessPolicy> AllPolicies { get; private set; }

        /// <summary>
        /// Appends to whatever the list already holds and does not clear it first; a null argument
        /// leaves the list as it was. Change events are turned off during the loop so listeners get
        /// one Reset instead of one ItemAdded per policy, and the finally block turns them back on
        /// even if the loop throws.
        /// </summary>
        public void SetAllPolicies(List<SharedAccessPolicy> policies)
        {
            if (policies != null)
            {
                AllPolicies.RaiseListChangedEvents = false;
                try
                {
                    foreach (var p in policies)
                        AllPolicies.Add(p);
                }
                finally
                {
                    AllPolicies.RaiseListChangedEvents = true;
                    AllPolicies.ResetBindings();
                }
            }
        }

        /// <summary>
        /// The list is created and filled before the selection is set, so AllPolicies is never null
        /// once the model exists.
        /// </summary>
        public TablePolicyModel(
            List<SharedAccessPolicy> policies,
            SharedAccessPolicy selectedPolicy,
            IStorageAccount account,
            string tableName)
        {
            this.AllPolicies = new BindingList<SharedAccessPolicy>();
            SetAllPolicies(policies);
            this.SelectedPolicy = selectedPolicy;
            this.StorageAccount = account;
            this.TableName = tableName;
        }
    }

    partial class ContainerPolicyForm : Form
    {
        public ContainerPolicyController Controller { get; private set; }

        public ContainerPolicyForm(
            List<SharedAccessPolicy> policies,
            SharedAccessPolicy selectedPolicy,
            BlobService.Container container)
        {
            InitializeComponent();
            this.Controller = new ContainerPolicyController(policies, selectedPolicy, container);
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.DialogFont;
            Utils.SetExplorerTheme(this.listView);

            // Rows are matched to list positions, so the view must hold exactly one row per policy
            // in the same order; for example, ItemDeleted with NewIndex 2 removes the third row.
            Controller.Model.AllPolicies.ListChanged += new ListChangedEventHandler((sender, e) =>
            {
                var model = (BindingList<SharedAccessPolicy>)sender;
                switch (e.ListChangedType)
                {
                    case ListChangedType.Reset:
                        BindModel(Controller.Model);
                        break;

                    case ListChangedType.ItemAdded:
                        AddListViewItem(model[e.NewIndex]);
                        break;

                    case ListChangedType.ItemChanged:
                        ChangeListViewItem(e.NewIndex, model[e.NewIndex]);
                        break;

                    case ListChangedType.ItemDeleted:
                        this.listView.Items.RemoveAt(e.NewIndex);
                        break;
                }
            });
        }

        private void ChangeListViewItem(int index, SharedAccessPolicy policy)
        {
            ChangeListViewItem(listView.Items[index], policy);
        }

        /// <summary>
        /// Expects a row with at least four subitems, which AddListViewItem creates empty; a null
        /// start or expiry time leaves that cell as it was.
        /// </summary>
        private void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy)
        {
            lv.Tag = policy;
            lv.Text = policy.Id;

            if (policy.StartTime != null)
                lv.SubItems[1].Text = policy.StartTime.Value.ToLocalTime().ToString();

            if (policy.ExpiryTime != null)
                lv.SubItems[2].Text = policy.ExpiryTime.Value.ToLocalTime().ToString();

            lv.SubItems[3].Text = policy.Permissions.ToString();
        }

        /// <summary>
        /// Rebuilds all rows between BeginUpdate and EndUpdate so the view redraws once, then
        /// checks each row whose policy equals the selected one. Checking raises ItemChecked, which
        /// unchecks the other rows, so if several policies are equal to the selection only the last
        /// one stays checked.
        /// </summary>
        private void BindModel(ContainerPolicyModel model)
        {
            listView.BeginUpdate();
            try
            {
                listView.Items.Clear();
                foreach (var p in model.AllPolicies)
                    AddListViewItem(p);

                if (Controller.Model.SelectedPolicy != null)
                {
                    for (int i = 0; i < model.AllPolicies.Count; i++)
                    {
                        if (Controller.Model.SelectedPolicy.Equals(model.AllPolicies[i]))
                            listView.Items[i].Checked = true;
                    }
                }
            }
            finally
            {
                listView.EndUpdate();
            }
        }

        private void AddListViewItem(SharedAccessPolicy policy)
        {
            var lv = new ListViewItem(new string[] { 
                string.Empty, string.Empty, string.Empty, string.Empty
            });

            ChangeListViewItem(lv, policy);
            listView.Items.Add(lv);
        }

        void EnableOkButton()
        {
            // Because listView_ItemChecked keeps at most one row checked, OK is enabled exactly
            // when one policy is chosen.
            okButton.Enabled = listView.Items.Count > 0 && listView.CheckedIndices.Count > 0;
        }

        /// <summary>
        /// Either path draws the rows through the ListChanged handler: the fetch adds them one by
        /// one, and ResetBindings raises a Reset that BindModel handles.
        /// </summary>
        void ContainerPolicyForm_Load(object sender, EventArgs e)
        {
            if (Controller.Model.AllPolicies.Count == 0)
            {
                refreshButton_Click(sender, e);
            }
            else
            {
                Controller.Model.AllPolicies.ResetBindings();
            }
        }

        /// <summary>
        /// Both buttons are disabled while the load runs, and clearing the list raises a Reset that
        /// empties the view. When the load succeeds, the callback turns refresh back on and
        /// recalculates OK; when it fails, it turns refresh back on and shows the error text in a
        /// message box.
        /// </summary>
        void refreshButton_Click(object sender, EventArgs e)
        {
            okButton.Enabled = false;
            refreshButton.Enabled = false;
            Controller.Model.AllPolicies.Clear();

            Cursor = Cursors.WaitCursor;
            Controller.LoadPolicies(exc =>
            {
                // The callback can run after the dialog has been closed, and changing a disposed
                // form's controls or cursor would then fail.
                if (IsDisposed)
                    return;

                Cursor = Cursors.Default;
                refreshButton.Enabled = true;

                if (exc == null)
                {
                    EnableOkButton();
                }
                else
                {
                    VsMessageBox.Show(String.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Resources.CannotRetrieveContainerPermissions, exc.Message),
                        null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }

        /// <summary>
        /// Unchecking the other rows raises ItemChecked once for each of them. A non-null Tag marks
        /// the handler as already running, so those nested calls return at once, and the finally
        /// block clears the mark even if something throws. For example, if row A is checked and the
        /// user checks B, A is unchecked without any effect and SelectedPolicy becomes B's policy.
        /// </summary>
        void listView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (listView.Tag != null)
                return;

            listView.Tag = new object();

            try
            {
                for (int i = 0; i < listView.Items.Count; i++)
                {
                    if (!Object.ReferenceEquals(e.Item, listView.Items[i]))
                        listView.Items[i].Checked = false;
                }

                // Unchecking the checked row clears SelectedPolicy.
                if (e.Item.Checked)
                {
                    Controller.Model.SelectedPolicy = (SharedAccessPolicy)e.Item.Tag;
                }
                else
                {
                    Controller.Model.SelectedPolicy = null;
                }
                EnableOkButton();
            }
            finally
            {
                listView.Tag = null;
            }
        }

    }
}
