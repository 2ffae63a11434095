using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    internal class SharedAccessPolicyForm : Form
    {
        private const int MaxPolicyCount = 5;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public SharedAccessPolicyController Controller { get; private set; }


        public SharedAccessPolicyForm(List<SharedAccessPolicy> policies)
        {

            InitializeComponent();
            this.Controller = new SharedAccessPolicyController(policies);
            this.Font = SystemFonts.DialogFont;

            this.Controller.Model.Policies.ListChanged += (sender, e) =>
                {
                    var bl = (BindingList<SharedAccessPolicy>)sender;

                    switch (e.ListChangedType)
                    {
                        case ListChangedType.Reset:
                            BindModel(this.Controller.Model);
                            break;

                        case ListChangedType.ItemAdded:
                            AddListViewItem(bl[e.NewIndex]);
                            break;

                        case ListChangedType.ItemChanged:
                            ChangeListViewItem(e.NewIndex, bl[e.NewIndex]);
                            break;

                        case ListChangedType.ItemDeleted:
                            this.listView.Items.RemoveAt(e.NewIndex);
                            break;
                    }
                };
        }


        private void EnablePolicyButtons()
        {
            this.newButton.Enabled = this.Controller.Model.Policies.Count < MaxPolicyCount;
            this.editButton.Enabled = this.deleteButton.Enabled = this.listView.SelectedItems.Count > 0;
        }

        private void ChangeListViewItem(int index, SharedAccessPolicy policy)
        {
            ChangeListViewItem(this.listView.Items[index], policy);
        }

        private void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy)
        {
            lv.Tag = policy;
            lv.Text = policy.Id;
            lv.SubItems[1].Text = policy.StartTime.HasValue ? policy.StartTime.Value.ToLocalTime().ToString() : String.Empty;
            lv.SubItems[2].Text = policy.ExpiryTime.HasValue ? policy.ExpiryTime.Value.ToLocalTime().ToString() : String.Empty;
            lv.SubItems[3].Text = policy.Permissions.ToString();
        }

        private void AddListViewItem(SharedAccessPolicy policy)
        {
            var lv = this.listView.Items.Add(new ListViewItem(new string[] { string.Empty, string.Empty, string.Empty, string.Empty }));
            ChangeListViewItem(lv, policy);
        }

        private void BindModel(SharedAccessPolicyModel model)
        {
            this.listView.BeginUpdate();
            try
            {
                this.listView.Items.Clear();


                foreach (var policy in model.Policies)
                {
                    AddListViewItem(policy);
                }

            }
            finally
            {
                this.listView.EndUpdate();
            }
        }

        private void SharedAccessPolicyForm_Load(object sender, EventArgs e)
        {
            this.Controller.Model.Policies.ResetBindings();
            EnablePolicyButtons();
        }


        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnablePolicyButtons();
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            if (this.Controller.AddPolicy())
            {
                EnablePolicyButtons();
                this.okButton.Enabled = true;
            }
            
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            if (this.Controller.EditPolicy(this.listView.SelectedIndices[0]))
            {
                this.okButton.Enabled = true;
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show(Properties.Resources.ReallyDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.Controller.RemovePolicy(this.listView.SelectedIndices[0]);
                EnablePolicyButtons();
                this.okButton.Enabled = true;
            }
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.GroupBox groupBox;
            System.Windows.Forms.ColumnHeader columnId;
            System.Windows.Forms.ColumnHeader columnStart;
            System.Windows.Forms.ColumnHeader columnExpiry;
            System.Windows.Forms.ColumnHeader columnPermissions;
            System.Windows.Forms.Button cancelButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharedAccessPolicyForm));
            groupBox = new System.Windows.Forms.GroupBox();
            this.deleteButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.newButton = new System.Windows.Forms.Button();
            this.listView = new System.Windows.Forms.ListView();
            columnId = new System.Windows.Forms.ColumnHeader();
            columnStart = new System.Windows.Forms.ColumnHeader();
            columnExpiry = new System.Windows.Forms.ColumnHeader();
            columnPermissions = new System.Windows.Forms.ColumnHeader();
            cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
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
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // newButton
            // 
            resources.ApplyResources(this.newButton, "newButton");
            this.newButton.Name = "newButton";
            this.newButton.UseVisualStyleBackColor = true;
            this.newButton.Click += new System.EventHandler(this.newButton_Click);
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnId,
            columnStart,
            columnExpiry,
            columnPermissions});
            this.listView.FullRowSelect = true;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.ShowItemToolTips = true;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            // 
            // columnId
            // 
            resources.ApplyResources(columnId, "columnId");
            // 
            // columnStart
            // 
            resources.ApplyResources(columnStart, "columnStart");
            // 
            // columnExpiry
            // 
            resources.ApplyResources(columnExpiry, "columnExpiry");
            // 
            // columnPermissions
            // 
            resources.ApplyResources(columnPermissions, "columnPermissions");
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // SharedAccessPolicyForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(groupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SharedAccessPolicyForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SharedAccessPolicyForm_Load);
            groupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button okButton;
    }
}
