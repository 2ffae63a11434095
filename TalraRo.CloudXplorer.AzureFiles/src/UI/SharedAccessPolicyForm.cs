/*
 * Shows a dialog listing shared access policies and lets the user add, edit and delete them
 * through PolicyEditForm, keeping a ListView in step with the controller's BindingList. Edits go
 * only to Controller.Model.Policies. The ListChanged handler set up in the constructor turns each
 * list change into the matching row change, and Load fires a reset so the rows are built once the
 * form exists. Rows therefore stay in the same order as the list, which lets selection indices
 * address policies directly. The dialog returns OK only when the model is not read-only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal partial class SharedAccessPolicyForm : Form
    {
        /// <summary>
        /// Cap on policies: New is disabled once the list holds this many. For example, 5 policies
        /// disable it, and deleting one to leave 4 enables it again.
        /// </summary>
        private const int MaxPolicyCount = 5;

        public SharedAccessPolicyController Controller { get; private set; }

        public SharedAccessPolicyForm(List<SharedAccessPolicy> policies, bool isReadOnly)
        {
            InitializeComponent();
            FormHelper.Init(this);

            Controller = new SharedAccessPolicyController(policies, isReadOnly);

            ListViewHelper.SetupTheme(listView);

            // The handler returns early if the form is already disposed, because the list can
            // still raise changes after that.
            Controller.Model.Policies.ListChanged += (sender, e) =>
                                                         {
                                                             if (IsDisposed)
                                                             {
                                                                 return;
                                                             }

                                                             BindingList<SharedAccessPolicy> bindingList =
                                                                 (BindingList<SharedAccessPolicy>) sender;

                                                             listView.BeginUpdate();
                                                             try
                                                             {
                                                                 switch (e.ListChangedType)
                                                                 {
                                                                     // Reset rebuilds every row from the list, and it is
                                                                     // what fills the view when Load calls ResetBindings.
                                                                     case ListChangedType.Reset:
                                                                         listView.Items.Clear();
                                                                         foreach(SharedAccessPolicy policy in Controller.Model.Policies)
                                                                         {
                                                                             AddListViewItem(policy);
                                                                         }
                                                                         break;
                                                                     case ListChangedType.ItemAdded:
                                                                         AddListViewItem(bindingList[e.NewIndex]);
                                                                         break;
                                                                     case ListChangedType.ItemChanged:
                                                                         ChangeListViewItem(e.NewIndex, bindingList[e.NewIndex]);
                                                                         break;
                                                                     case ListChangedType.ItemDeleted:
                                                                         // NewIndex is the removed item's position, which
                                                                         // matches its row because rows mirror list order.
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

        /// <summary>
        /// A read-only model disables all three buttons. Otherwise Edit and Delete need a selected
        /// row, which their handlers rely on when reading SelectedIndices[0].
        /// </summary>
        private void EnablePolicyButtons()
        {
            if (Controller.Model.IsReadOnly)
            {
                newButton.Enabled = editButton.Enabled = deleteButton.Enabled = false;
                return;
            }

            newButton.Enabled = Controller.Model.Policies.Count < MaxPolicyCount;
            editButton.Enabled = deleteButton.Enabled = (listView.SelectedItems.Count > 0);
        }

        private void ChangeListViewItem(int index, SharedAccessPolicy policy)
        {
            ChangeListViewItem(listView.Items[index], policy);
        }

        private void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy)
        {
            lv.Tag = policy;
            lv.Text = policy.Id;
            // Times are shown in local time using the culture's general date and long time
            // pattern, or left blank when unset.
            lv.SubItems[1].Text = policy.StartTime == null ? String.Empty : policy.StartTime.Value.ToLocalTime().ToString("G");
            lv.SubItems[2].Text = policy.ExpiryTime == null ? String.Empty : policy.ExpiryTime.Value.ToLocalTime().ToString("G");
            lv.SubItems[3].Text = policy.Permissions.ToString();
        }

        private void AddListViewItem(SharedAccessPolicy policy)
        {
            // The row is created with four empty cells so that SubItems 1 to 3 exist before
            // ChangeListViewItem fills them.
            ListViewItem lv = listView.Items.Add(new ListViewItem(new[] { String.Empty, String.Empty, String.Empty, String.Empty }));
            ChangeListViewItem(lv, policy);
        }

        private void SharedAccessPolicyForm_Load(object sender, EventArgs e)
        {
            // Raises a Reset through the ListChanged handler, filling the rows from the policies
            // passed to the constructor.
            Controller.Model.Policies.ResetBindings();
            EnablePolicyButtons();
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnablePolicyButtons();
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // A new policy starts now in UTC with Read permission. What gets added is the
                // policy the edit form hands back.
                SharedAccessPolicy policy = new SharedAccessPolicy();
                policy.StartTime = DateTime.UtcNow;
                policy.Permissions = SharedAccessPermissions.Read;
                using (PolicyEditForm f = new PolicyEditForm(policy))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        Controller.Model.Policies.Add(f.Controller.Model.Policy);
                        EnablePolicyButtons();
                        // OK is enabled after any accepted change.
                        okButton.Enabled = true;
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            int index = listView.SelectedIndices[0];
            Cursor = Cursors.WaitCursor;
            try
            {
                SharedAccessPolicyModel model = Controller.Model;
                using (PolicyEditForm f = new PolicyEditForm(model.Policies[index]))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        // ResetItem raises ItemChanged so the handler refreshes this row from the
                        // replaced entry.
                        model.Policies[index] = f.Controller.Model.Policy;
                        model.Policies.ResetItem(index);
                        okButton.Enabled = true;
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            DialogResult result = TaskDialogMessageBox.Show(this,
                                                            Resources.ReallyDelete,
                                                            Resources.CloudXplorer,
                                                            MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Question);
            // Nothing is removed unless the user confirms with Yes.
            if (result != DialogResult.Yes)
            {
                return;
            }

            int index = listView.SelectedIndices[0];
            Controller.Model.Policies.RemoveAt(index);
            EnablePolicyButtons();
            okButton.Enabled = true;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // A read-only model reports Cancel even when OK is pressed, so a read-only view never
            // returns OK.
            DialogResult = Controller.Model.IsReadOnly ? DialogResult.Cancel : DialogResult.OK;
            Close();
        }
    }
}
