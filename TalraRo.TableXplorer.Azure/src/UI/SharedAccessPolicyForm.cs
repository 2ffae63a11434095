/*
 * A fixed-size dialog that lists shared access policies in a four-column list view and lets the
 * user add, edit or remove them through a controller built from the passed list. The controller's
 * model keeps the policies in a binding list. The form does not change rows in its click handlers;
 * it listens to the list's change events and mirrors each add, change, delete or reset into the
 * row at the same index. On load the bindings are reset to fill every row, and then the button
 * states are set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class SharedAccessPolicyForm : DpiAwareForm
    {
        /// <summary>
        /// Limit on policies: with 4 in the model New stays enabled, and after a fifth is added
        /// EnablePolicyButtons disables it.
        /// </summary>
        private const int MaxPolicyCount = 5;

        private IContainer components;
        private Button newButton;
        private ListView listView;
        private Button deleteButton;
        private Button editButton;
        private Button okButton;

        public SharedAccessPolicyController Controller { get; private set; }

        public SharedAccessPolicyForm(List<SharedAccessPolicy> policies)
        {
            InitializeComponent();

            Controller = new SharedAccessPolicyController(policies);

            Font = SystemFonts.DialogFont;

            // Rows stay in the same order as the binding list, so e.NewIndex addresses the policy
            // and its row alike.
            Controller.Model.Policies.ListChanged += (sender, e) =>
                {
                    var policyList = (BindingList<SharedAccessPolicy>) sender;

                    switch (e.ListChangedType)
                    {
                        case ListChangedType.Reset:
                            BindModel(Controller.Model);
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
                        default:
                            break;
                    }
                };
        }

        private void EnablePolicyButtons()
        {
            newButton.Enabled = Controller.Model.Policies.Count < MaxPolicyCount;
            // Edit and Delete read SelectedIndices[0], so they are enabled only while a row is
            // selected; MultiSelect is off, so at most one can be.
            editButton.Enabled = deleteButton.Enabled = listView.SelectedItems.Count > 0;
        }

        private void ChangeListViewItem(int index, SharedAccessPolicy policy)
        {
            ChangeListViewItem(listView.Items[index], policy);
        }

        private void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy)
        {
            lv.Tag = policy;
            lv.Text = policy.Id;
            // A missing time leaves the cell empty; set times are shown converted to local time.
            lv.SubItems[1].Text = policy.StartTime.HasValue ? policy.StartTime.Value.ToLocalTime().ToString() : string.Empty;
            lv.SubItems[2].Text = policy.ExpiryTime.HasValue ? policy.ExpiryTime.Value.ToLocalTime().ToString() : string.Empty;
            lv.SubItems[3].Text = policy.Permissions.ToString();
        }

        private void AddListViewItem(SharedAccessPolicy policy)
        {
            // Four empty cells are created first so that SubItems[1] to [3] exist before
            // ChangeListViewItem writes to them.
            var lv = listView.Items.Add(new ListViewItem(new[] {string.Empty, string.Empty, string.Empty, string.Empty}));
            ChangeListViewItem(lv, policy);
        }

        private void BindModel(SharedAccessPolicyModel model)
        {
            // Redrawing is suspended during the rebuild, and finally makes sure EndUpdate runs
            // even if adding a row throws.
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

        private void SharedAccessPolicyForm_Load(object sender, EventArgs e)
        {
            // ResetBindings raises a Reset event, which the list handler turns into BindModel, so
            // this call is what fills the list.
            Controller.Model.Policies.ResetBindings();
            EnablePolicyButtons();
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnablePolicyButtons();
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            if (Controller.AddPolicy())
            {
                EnablePolicyButtons();
                okButton.Enabled = true;
            }
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            // Only a true result from the controller enables OK; the row itself is refreshed
            // through the ItemChanged event.
            if (Controller.EditPolicy(listView.SelectedIndices[0]))
            {
                okButton.Enabled = true;
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (TaskDialogMessageBox.Show(this, Resources.ReallyRemovePolicy, Resources.TableXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The row disappears through the ItemDeleted event; the buttons are then
                // recomputed because the count and selection changed.
                Controller.RemovePolicy(listView.SelectedIndices[0]);
                EnablePolicyButtons();
                okButton.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and positions come from the form's resources; OK and Cancel close the
        /// dialog with their DialogResult values.
        /// </summary>
        private void InitializeComponent()
        {
            GroupBox groupBox;
            var resources = new ComponentResourceManager(typeof(SharedAccessPolicyForm));
            this.deleteButton = new Button();
            this.editButton = new Button();
            this.newButton = new Button();
            this.listView = new ListView();
            this.okButton = new Button();
            groupBox = new GroupBox();
            var columnId = new ColumnHeader();
            var columnStart = new ColumnHeader();
            var columnExpiry = new ColumnHeader();
            var columnPermissions = new ColumnHeader();
            var cancelButton = new Button();
            groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            resources.ApplyResources(groupBox, "groupBox");
            groupBox.Controls.Add(this.deleteButton);
            groupBox.Controls.Add(this.editButton);
            groupBox.Controls.Add(this.newButton);
            groupBox.Controls.Add(this.listView);
            groupBox.Name = "groupBox";
            groupBox.TabStop = false;
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new EventHandler(this.deleteButton_Click);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new EventHandler(this.editButton_Click);
            // 
            // newButton
            // 
            resources.ApplyResources(this.newButton, "newButton");
            this.newButton.Name = "newButton";
            this.newButton.UseVisualStyleBackColor = true;
            this.newButton.Click += new EventHandler(this.newButton_Click);
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.Columns.AddRange(new[] {columnId, columnStart, columnExpiry, columnPermissions});
            this.listView.FullRowSelect = true;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.ShowItemToolTips = true;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = View.Details;
            this.listView.SelectedIndexChanged += new EventHandler(this.listView_SelectedIndexChanged);
            // 
            // columns
            // 
            resources.ApplyResources(columnId, "columnId");
            resources.ApplyResources(columnStart, "columnStart");
            resources.ApplyResources(columnExpiry, "columnExpiry");
            resources.ApplyResources(columnPermissions, "columnPermissions");
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // SharedAccessPolicyForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(groupBox);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SharedAccessPolicyForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.SharedAccessPolicyForm_Load);
            groupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
