/*
 * Lists shared access policies and lets them be added, edited and deleted through PolicyEditForm.
 * The model's BindingList drives the view: a ListChanged handler mirrors each change into the list
 * view. The button handlers therefore change only the binding list. List view rows keep the same
 * indexes as the binding list because both append and remove at the same positions. New stops at
 * five policies. In read-only mode every policy button is disabled and OK returns Cancel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal partial class SharedAccessPolicyForm : Form
    {
        /// <summary>
        /// Upper bound on the number of policies; New is disabled once the list reaches it.
        /// </summary>
        const int MaxPolicyCount = 5;

        public SharedAccessPolicyController Controller { get; private set; }

        public SharedAccessPolicyForm(System.Collections.Generic.List<SharedAccessPolicy> policies, bool isReadOnly)
        {
            InitializeComponent();

            Controller = new SharedAccessPolicyController(policies, isReadOnly);

            FormHelper.Init(this);
            ListViewHelper.SetupTheme(listView);

            // Hook up list change events.
            Controller.Model.Policies.ListChanged += (sender, e) =>
            {
                // Skips updates that arrive after the form is disposed, so no disposed control is
                // touched.
                if (IsDisposed) return;

                BindingList<SharedAccessPolicy> list = (BindingList<SharedAccessPolicy>)sender;

                listView.BeginUpdate();
                try
                {
                    switch (e.ListChangedType)
                    {
                        // Raised by ResetBindings in Load, this rebuilds every row from the model.
                        case ListChangedType.Reset:
                            listView.Items.Clear();
                            foreach (SharedAccessPolicy policy in Controller.Model.Policies)
                            {
                                AddListViewItem(policy);
                            }
                            break;
                        case ListChangedType.ItemAdded:
                            // Add appends to the binding list and AddListViewItem appends to the
                            // view, so the new row lands at NewIndex.
                            AddListViewItem(list[e.NewIndex]);
                            break;
                        case ListChangedType.ItemChanged:
                            // Raised by ResetItem in editButton_Click to redraw the edited row
                            // from the new policy.
                            ChangeListViewItem(e.NewIndex, list[e.NewIndex]);
                            break;
                        case ListChangedType.ItemDeleted:
                            // For a deletion, NewIndex is the removed item's former position,
                            // which is also its row in the view.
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

        void EnablePolicyButtons()
        {
            if (Controller.Model.IsReadOnly)
            {
                newButton.Enabled = editButton.Enabled = deleteButton.Enabled = false;
                return;
            }

            // With 4 policies New stays enabled; with 5, 4 < 5 fails and it is disabled.
            newButton.Enabled = Controller.Model.Policies.Count < MaxPolicyCount;
            // Edit and delete need a selected row because their handlers read SelectedIndices[0].
            deleteButton.Enabled = editButton.Enabled = listView.SelectedItems.Count > 0;
        }

        void ChangeListViewItem(int index, SharedAccessPolicy policy)
        {
            ChangeListViewItem(listView.Items[index], policy);
        }

        /// <summary>
        /// Writes the policy into the row's text and its three subitems. Missing start or expiry
        /// times show as empty text, and set times use the local general "G" format.
        /// </summary>
        void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy)
        {
            lv.Tag = policy;

            lv.Text = policy.Id;
            lv.SubItems[1].Text = policy.StartTime.HasValue ? policy.StartTime.Value.ToLocalTime().ToString("G") : string.Empty;
            lv.SubItems[2].Text = policy.ExpiryTime.HasValue ? policy.ExpiryTime.Value.ToLocalTime().ToString("G") : string.Empty;
            lv.SubItems[3].Text = policy.Permissions.ToString();
        }

        void AddListViewItem(SharedAccessPolicy policy)
        {
            // Four empty strings create the item text plus three subitems, so SubItems[1] to [3]
            // exist for ChangeListViewItem.
            var lv = listView.Items.Add(new ListViewItem(new[] { string.Empty, string.Empty, string.Empty, string.Empty }));
            ChangeListViewItem(lv, policy);
        }

        void SharedAccessPolicyForm_Load(object sender, EventArgs e)
        {
            // The handler was attached after the model was built, so no rows exist yet. Raising
            // Reset here fills the view for the first time.
            Controller.Model.Policies.ResetBindings();
            EnablePolicyButtons();
        }

        void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnablePolicyButtons();
        }

        void newButton_Click(object sender, EventArgs e)
        {
            var policy = new SharedAccessPolicy();
            policy.StartTime = DateTime.UtcNow;  // Default to the current time.
            policy.Permissions = SharedAccessPermissions.Read;  // Default to only allow reads.

            Cursor = Cursors.WaitCursor;

            try
            {
                using (PolicyEditForm frm = new PolicyEditForm(policy))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // Adds only when the edit dialog returns OK. The ItemAdded event then
                        // appends the row.
                        Controller.Model.Policies.Add(frm.Controller.Model.Policy);
                        EnablePolicyButtons();
                        okButton.Enabled = true;
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        void editButton_Click(object sender, EventArgs e)
        {
            // MultiSelect is off and Edit is enabled only with a selection, so index 0 is the one
            // selected row.
            int index = listView.SelectedIndices[0];

            Cursor = Cursors.WaitCursor;

            try
            {
                // The dialog receives the list's own instance, but it stores a freshly built
                // policy, so cancelling leaves this entry unchanged.
                using (PolicyEditForm frm = new PolicyEditForm(Controller.Model.Policies[index]))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        Controller.Model.Policies[index] = frm.Controller.Model.Policy;
                        // ResetItem raises ItemChanged, so the row at the same index is rewritten.
                        Controller.Model.Policies.ResetItem(index);
                        okButton.Enabled = true;
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        void deleteButton_Click(object sender, EventArgs e)
        {
            if (TaskDialogMessageBox.Show(this, Resources.ReallyDelete, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                int index = listView.SelectedIndices[0];
                // Removing at the selected index raises ItemDeleted, which removes the matching
                // row.
                Controller.Model.Policies.RemoveAt(index);
                EnablePolicyButtons();
                okButton.Enabled = true;
            }
        }

        void okButton_Click(object sender, EventArgs e)
        {
            // In read-only mode the dialog ends with Cancel, even though OK was clicked.
            DialogResult = Controller.Model.IsReadOnly ? DialogResult.Cancel : DialogResult.OK;
            Close();
        }
    }
}
