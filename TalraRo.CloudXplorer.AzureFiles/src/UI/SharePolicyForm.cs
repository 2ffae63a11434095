/*
 * A dialog that lists a share's stored access policies in a check-box list and lets the user pick
 * at most one. The form owns a SharePolicyController whose model holds the policies in a
 * BindingList. The list view is never filled directly; it mirrors that list through its
 * ListChanged events. On load the policies are either fetched from the service or, if already
 * supplied, replayed through a reset. Checking a row stores its policy as the model's
 * SelectedPolicy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal partial class SharePolicyForm : Form
    {
        private IContainer components;
        public SharePolicyController Controller { get; private set; }

        public SharePolicyForm(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Share share)
        {
            InitializeComponent();

            FormHelper.Init(this);

            Controller = new SharePolicyController(policies, selectedPolicy, share);
            // A Reset rebuilds every row and re-checks the row equal to SelectedPolicy, while add,
            // change and delete touch one row by the event's NewIndex, so row i mirrors list item
            // i. EndUpdate sits in finally so redraw resumes even if a step throws.
            Controller.Model.AllPolicies.ListChanged += (sender, e) =>
                {
                    var policyList = (BindingList<SharedAccessPolicy>)sender;

                    listView.BeginUpdate();
                    try
                    {
                        switch (e.ListChangedType)
                        {
                            case ListChangedType.Reset:
                                listView.Items.Clear();
                                foreach (var policy in policyList)
                                {
                                    AddListViewItem(policy);
                                }
                                if (Controller.Model.SelectedPolicy != null)
                                {
                                    for (var i = 0; i < policyList.Count; i++)
                                    {
                                        if (Controller.Model.SelectedPolicy.Equals(policyList[i]))
                                        {
                                            // Setting Checked raises ItemChecked, so the selection
                                            // logic in listView_ItemChecked also runs for the
                                            // preselected row.
                                            listView.Items[i].Checked = true;
                                        }
                                    }
                                }
                                break;
                            case ListChangedType.ItemAdded:
                                AddListViewItem(policyList[e.NewIndex]);
                                break;
                            case ListChangedType.ItemChanged:
                                ChangeListViewItem(e.NewIndex, policyList[e.NewIndex]);
                                break;
                            case ListChangedType.ItemDeleted:
                                listView.Items.RemoveAt(e.NewIndex);
                                break;
                        }
                    }
                    finally
                    {
                        listView.EndUpdate();
                    }
                };
        }

        private void ChangeListViewItem(Int32 index, SharedAccessPolicy policy)
        {
            ChangeListViewItem(listView.Items[index], policy);
        }

        /// <summary>
        /// Rows have four columns: the Id as the item text, then start, expiry and permissions
        /// sub-items. A missing time keeps the existing sub-item text, which is empty for a new
        /// row. Tag keeps the policy so a checked row maps back to it.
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

        private void AddListViewItem(SharedAccessPolicy policy)
        {
            var lv = new ListViewItem(new[] { string.Empty, string.Empty, string.Empty, string.Empty });
            ChangeListViewItem(lv, policy);
            listView.Items.Add(lv);
        }

        private void EnableOkButton()
        {
            // OK needs at least one checked row, and the Count test short-circuits when the list
            // is empty.
            okButton.Enabled = listView.Items.Count > 0 && listView.CheckedIndices.Count > 0;
        }

        protected override void CreateHandle()
        {
            base.CreateHandle();
            ListViewHelper.SetupTheme(listView);
        }

        private void ContainerPolicyForm_Load(object sender, EventArgs e)
        {
            // An empty list means no policies were passed in, so they are fetched. Otherwise
            // ResetBindings raises a Reset that fills the view; the model's own constructor reset
            // fired before this form's handler was attached.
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
        /// Both buttons are disabled while loading to block a second concurrent load, and Clear
        /// raises a Reset that empties the view. The form may close during the await, so IsDisposed
        /// is checked before any control is touched. On failure OK stays disabled and an error
        /// dialog is shown.
        /// </summary>
        private async void refreshButton_Click(object sender, EventArgs e)
        {
            okButton.Enabled = false;
            refreshButton.Enabled = false;
            Controller.Model.AllPolicies.Clear();
            Cursor = Cursors.WaitCursor;
            try
            {
                await Controller.LoadPoliciesAsync(Controller.Model.Share);
                if (IsDisposed) return;
                EnableOkButton();
            }
            catch (Exception ex)
            {
                if (IsDisposed) return;
                TaskDialogMessageBox.Show(this, 
                    String.Format(Properties.Error.CannotRetrieveSharePermissions, ExceptionHelper.GetExceptionMessage(ex)),
                    Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            finally
            {
                if (!IsDisposed) 
                {
                    Cursor = Cursors.Default;
                    refreshButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Makes the check boxes act like radio buttons. Unchecking the other rows raises
        /// ItemChecked again for each of them. listView.Tag serves as a re-entrancy flag so those
        /// nested calls return at once. Only a newly checked row updates SelectedPolicy; unchecking
        /// the checked row leaves SelectedPolicy and OK unchanged.
        /// </summary>
        private void listView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (listView.Tag != null) return;

            listView.Tag = new object();
            try
            {
                for (var i = 0; i < listView.Items.Count; i++)
                {
                    if (Object.ReferenceEquals(e.Item, listView.Items[i])) continue;
                    listView.Items[i].Checked = false;
                }
                if (e.Item.Checked)
                {
                    Controller.Model.SelectedPolicy = (SharedAccessPolicy)e.Item.Tag;
                    EnableOkButton();
                }
            }
            finally
            {
                listView.Tag = null;
            }
        }


    }
}
