using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Lists the stored access policies of a container, table or queue, with new, edit and delete.
    /// </summary>
    internal class SharedAccessPolicyForm : Form
    {
        private const int MaxPolicyCount = 5;

        private readonly ListView listView = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly Button newButton = new Button { Text = "&New...", Width = 90 };
        private readonly Button editButton = new Button { Text = "&Edit...", Width = 90 };
        private readonly Button deleteButton = new Button { Text = "&Delete", Width = 90 };
        private readonly Button okButton = new Button { Text = "OK", Width = 90, DialogResult = DialogResult.OK, Enabled = false };
        private readonly Button cancelButton = new Button { Text = "Cancel", Width = 90, DialogResult = DialogResult.Cancel };

        public SharedAccessPolicyController Controller { get; private set; }

        public SharedAccessPolicyForm(List<SharedAccessPolicy> policies, PolicyKind kind)
        {
            Text = "Shared Access Policies";
            Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
            Width = 560;
            Height = 320;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            listView.Columns.Add("Identifier", 140);
            listView.Columns.Add("Start time", 130);
            listView.Columns.Add("Expiry time", 130);
            listView.Columns.Add("Permissions", 120);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 100 };
            buttons.Controls.AddRange(new Control[] { newButton, editButton, deleteButton, okButton, cancelButton });
            Controls.Add(listView);
            Controls.Add(buttons);

            Controller = new SharedAccessPolicyController(policies, kind);
            Controller.Model.Policies.ListChanged += (sender, e) =>
                {
                    var bl = (BindingList<SharedAccessPolicy>)sender;
                    switch (e.ListChangedType)
                    {
                        case ListChangedType.Reset:
                            BindModel(Controller.Model);
                            break;
                        case ListChangedType.ItemAdded:
                            AddListViewItem(bl[e.NewIndex]);
                            break;
                        case ListChangedType.ItemChanged:
                            ChangeListViewItem(listView.Items[e.NewIndex], bl[e.NewIndex]);
                            break;
                        case ListChangedType.ItemDeleted:
                            listView.Items.RemoveAt(e.NewIndex);
                            break;
                    }
                };
            Load += (sender, e) =>
                {
                    Controller.Model.Policies.ResetBindings();
                    EnablePolicyButtons();
                };
            listView.SelectedIndexChanged += (sender, e) => EnablePolicyButtons();
            newButton.Click += (sender, e) =>
                {
                    if (Controller.AddPolicy())
                    {
                        EnablePolicyButtons();
                        okButton.Enabled = true;
                    }
                };
            editButton.Click += (sender, e) =>
                {
                    if (Controller.EditPolicy(listView.SelectedIndices[0]))
                    {
                        okButton.Enabled = true;
                    }
                };
            deleteButton.Click += (sender, e) =>
                {
                    if (VsMessageBox.Show(Resources.SureToDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Controller.RemovePolicy(listView.SelectedIndices[0]);
                        EnablePolicyButtons();
                        okButton.Enabled = true;
                    }
                };
        }

        private void EnablePolicyButtons()
        {
            newButton.Enabled = Controller.Model.Policies.Count < MaxPolicyCount;
            editButton.Enabled = deleteButton.Enabled = listView.SelectedItems.Count > 0;
        }

        private static void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy)
        {
            lv.Tag = policy;
            lv.Text = policy.Id;
            lv.SubItems[1].Text = policy.StartTime.HasValue ? policy.StartTime.Value.ToLocalTime().ToString() : String.Empty;
            lv.SubItems[2].Text = policy.ExpiryTime.HasValue ? policy.ExpiryTime.Value.ToLocalTime().ToString() : String.Empty;
            lv.SubItems[3].Text = policy.Permissions.ToString();
        }

        private void AddListViewItem(SharedAccessPolicy policy)
        {
            ChangeListViewItem(listView.Items.Add(new ListViewItem(new[] { string.Empty, string.Empty, string.Empty, string.Empty })), policy);
        }

        private void BindModel(SharedAccessPolicyModel model)
        {
            listView.BeginUpdate();
            try
            {
                listView.Items.Clear();
                foreach (var policy in model.Policies)
                {
                    AddListViewItem(policy);
                }
            }
            finally
            {
                listView.EndUpdate();
            }
        }
    }
}
