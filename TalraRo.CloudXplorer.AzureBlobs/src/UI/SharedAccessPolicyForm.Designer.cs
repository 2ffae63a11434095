using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    partial class SharedAccessPolicyForm
    {
        private System.ComponentModel.IContainer components = null;
        private Button deleteButton;
        private Button editButton;
        private Button newButton;
        private ListView listView;
        private Button okButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
        	System.Windows.Forms.GroupBox groupBox;
        	System.Windows.Forms.ColumnHeader columnId;
        	System.Windows.Forms.ColumnHeader columnStart;
        	System.Windows.Forms.ColumnHeader columnExpiry;
        	System.Windows.Forms.ColumnHeader columnPermissions;
        	System.Windows.Forms.Button cancelButton;
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharedAccessPolicyForm));
        	this.deleteButton = new System.Windows.Forms.Button();
        	this.editButton = new System.Windows.Forms.Button();
        	this.newButton = new System.Windows.Forms.Button();
        	this.listView = new System.Windows.Forms.ListView();
        	this.okButton = new System.Windows.Forms.Button();
        	groupBox = new System.Windows.Forms.GroupBox();
        	columnId = new System.Windows.Forms.ColumnHeader();
        	columnStart = new System.Windows.Forms.ColumnHeader();
        	columnExpiry = new System.Windows.Forms.ColumnHeader();
        	columnPermissions = new System.Windows.Forms.ColumnHeader();
        	cancelButton = new System.Windows.Forms.Button();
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
        	this.okButton.Name = "okButton";
        	this.okButton.UseVisualStyleBackColor = true;
        	this.okButton.Click += new System.EventHandler(this.okButton_Click);
        	//
        	// SharedAccessPolicyForm
        	//
        	this.AcceptButton = this.okButton;
        	resources.ApplyResources(this, "$this");
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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
    }
}
