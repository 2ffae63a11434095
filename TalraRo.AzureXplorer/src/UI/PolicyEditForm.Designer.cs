namespace TalraRo.AzureXplorer.UI
{
    partial class PolicyEditForm
    {
        private System.ComponentModel.IContainer components = null;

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
            System.Windows.Forms.Label idLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolicyEditForm));
            this.idTextBox = new System.Windows.Forms.TextBox();
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.expiryDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.okButton = new System.Windows.Forms.Button();
            this.blobPermissionsPanel = new System.Windows.Forms.Panel();
            this.listBlobCheckBox = new System.Windows.Forms.CheckBox();
            this.deleteBlobCheckBox = new System.Windows.Forms.CheckBox();
            this.writeBlobCheckBox = new System.Windows.Forms.CheckBox();
            this.readBlobCheckBox = new System.Windows.Forms.CheckBox();
            this.queuePermissionsPanel = new System.Windows.Forms.Panel();
            this.updateQueueCheckBox = new System.Windows.Forms.CheckBox();
            this.processQueueCheckBox = new System.Windows.Forms.CheckBox();
            this.addQueueCheckBox = new System.Windows.Forms.CheckBox();
            this.readQueueCheckBox = new System.Windows.Forms.CheckBox();
            this.tablePermissionsPanel = new System.Windows.Forms.Panel();
            this.updateTableCheckBox = new System.Windows.Forms.CheckBox();
            this.deleteTableCheckBox = new System.Windows.Forms.CheckBox();
            this.addTableCheckBox = new System.Windows.Forms.CheckBox();
            this.queryTableCheckBox = new System.Windows.Forms.CheckBox();
            idLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button generateButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label permissionsLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label startLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label expiryLabel = new System.Windows.Forms.Label();
            this.blobPermissionsPanel.SuspendLayout();
            this.queuePermissionsPanel.SuspendLayout();
            this.tablePermissionsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // idLabel
            // 
            resources.ApplyResources(idLabel, "idLabel");
            idLabel.Name = "idLabel";
            // 
            // generateButton
            // 
            resources.ApplyResources(generateButton, "generateButton");
            generateButton.Name = "generateButton";
            generateButton.UseVisualStyleBackColor = true;
            generateButton.Click += new System.EventHandler(this.generateButton_Click);
            // 
            // permissionsLabel
            // 
            resources.ApplyResources(permissionsLabel, "permissionsLabel");
            permissionsLabel.Name = "permissionsLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // startLabel
            // 
            resources.ApplyResources(startLabel, "startLabel");
            startLabel.Name = "startLabel";
            // 
            // expiryLabel
            // 
            resources.ApplyResources(expiryLabel, "expiryLabel");
            expiryLabel.Name = "expiryLabel";
            // 
            // idTextBox
            // 
            resources.ApplyResources(this.idTextBox, "idTextBox");
            this.idTextBox.Name = "idTextBox";
            this.idTextBox.TextChanged += new System.EventHandler(this.idTextBox_TextChanged);
            // 
            // startDateTimePicker
            // 
            this.startDateTimePicker.Checked = false;
            resources.ApplyResources(this.startDateTimePicker, "startDateTimePicker");
            this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDateTimePicker.Name = "startDateTimePicker";
            this.startDateTimePicker.ShowCheckBox = true;
            // 
            // expiryDateTimePicker
            // 
            this.expiryDateTimePicker.Checked = false;
            resources.ApplyResources(this.expiryDateTimePicker, "expiryDateTimePicker");
            this.expiryDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.expiryDateTimePicker.Name = "expiryDateTimePicker";
            this.expiryDateTimePicker.ShowCheckBox = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // blobPermissionsPanel
            // 
            this.blobPermissionsPanel.Controls.Add(this.listBlobCheckBox);
            this.blobPermissionsPanel.Controls.Add(this.deleteBlobCheckBox);
            this.blobPermissionsPanel.Controls.Add(this.writeBlobCheckBox);
            this.blobPermissionsPanel.Controls.Add(this.readBlobCheckBox);
            resources.ApplyResources(this.blobPermissionsPanel, "blobPermissionsPanel");
            this.blobPermissionsPanel.Name = "blobPermissionsPanel";
            // 
            // listBlobCheckBox
            // 
            resources.ApplyResources(this.listBlobCheckBox, "listBlobCheckBox");
            this.listBlobCheckBox.Name = "listBlobCheckBox";
            this.listBlobCheckBox.UseVisualStyleBackColor = true;
            // 
            // deleteBlobCheckBox
            // 
            resources.ApplyResources(this.deleteBlobCheckBox, "deleteBlobCheckBox");
            this.deleteBlobCheckBox.Name = "deleteBlobCheckBox";
            this.deleteBlobCheckBox.UseVisualStyleBackColor = true;
            // 
            // writeBlobCheckBox
            // 
            resources.ApplyResources(this.writeBlobCheckBox, "writeBlobCheckBox");
            this.writeBlobCheckBox.Name = "writeBlobCheckBox";
            this.writeBlobCheckBox.UseVisualStyleBackColor = true;
            // 
            // readBlobCheckBox
            // 
            resources.ApplyResources(this.readBlobCheckBox, "readBlobCheckBox");
            this.readBlobCheckBox.Name = "readBlobCheckBox";
            this.readBlobCheckBox.UseVisualStyleBackColor = true;
            // 
            // queuePermissionsPanel
            // 
            this.queuePermissionsPanel.Controls.Add(this.updateQueueCheckBox);
            this.queuePermissionsPanel.Controls.Add(this.processQueueCheckBox);
            this.queuePermissionsPanel.Controls.Add(this.addQueueCheckBox);
            this.queuePermissionsPanel.Controls.Add(this.readQueueCheckBox);
            resources.ApplyResources(this.queuePermissionsPanel, "queuePermissionsPanel");
            this.queuePermissionsPanel.Name = "queuePermissionsPanel";
            // 
            // updateQueueCheckBox
            // 
            resources.ApplyResources(this.updateQueueCheckBox, "updateQueueCheckBox");
            this.updateQueueCheckBox.Name = "updateQueueCheckBox";
            this.updateQueueCheckBox.UseVisualStyleBackColor = true;
            // 
            // processQueueCheckBox
            // 
            resources.ApplyResources(this.processQueueCheckBox, "processQueueCheckBox");
            this.processQueueCheckBox.Name = "processQueueCheckBox";
            this.processQueueCheckBox.UseVisualStyleBackColor = true;
            // 
            // addQueueCheckBox
            // 
            resources.ApplyResources(this.addQueueCheckBox, "addQueueCheckBox");
            this.addQueueCheckBox.Name = "addQueueCheckBox";
            this.addQueueCheckBox.UseVisualStyleBackColor = true;
            // 
            // readQueueCheckBox
            // 
            resources.ApplyResources(this.readQueueCheckBox, "readQueueCheckBox");
            this.readQueueCheckBox.Name = "readQueueCheckBox";
            this.readQueueCheckBox.UseVisualStyleBackColor = true;
            // 
            // tablePermissionsPanel
            // 
            this.tablePermissionsPanel.Controls.Add(this.updateTableCheckBox);
            this.tablePermissionsPanel.Controls.Add(this.deleteTableCheckBox);
            this.tablePermissionsPanel.Controls.Add(this.addTableCheckBox);
            this.tablePermissionsPanel.Controls.Add(this.queryTableCheckBox);
            resources.ApplyResources(this.tablePermissionsPanel, "tablePermissionsPanel");
            this.tablePermissionsPanel.Name = "tablePermissionsPanel";
            // 
            // updateTableCheckBox
            // 
            resources.ApplyResources(this.updateTableCheckBox, "updateTableCheckBox");
            this.updateTableCheckBox.Name = "updateTableCheckBox";
            this.updateTableCheckBox.UseVisualStyleBackColor = true;
            // 
            // deleteTableCheckBox
            // 
            resources.ApplyResources(this.deleteTableCheckBox, "deleteTableCheckBox");
            this.deleteTableCheckBox.Name = "deleteTableCheckBox";
            this.deleteTableCheckBox.UseVisualStyleBackColor = true;
            // 
            // addTableCheckBox
            // 
            resources.ApplyResources(this.addTableCheckBox, "addTableCheckBox");
            this.addTableCheckBox.Name = "addTableCheckBox";
            this.addTableCheckBox.UseVisualStyleBackColor = true;
            // 
            // queryTableCheckBox
            // 
            resources.ApplyResources(this.queryTableCheckBox, "queryTableCheckBox");
            this.queryTableCheckBox.Name = "queryTableCheckBox";
            this.queryTableCheckBox.UseVisualStyleBackColor = true;
            // 
            // PolicyEditForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.tablePermissionsPanel);
            this.Controls.Add(this.queuePermissionsPanel);
            this.Controls.Add(this.blobPermissionsPanel);
            this.Controls.Add(expiryLabel);
            this.Controls.Add(startLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(permissionsLabel);
            this.Controls.Add(this.expiryDateTimePicker);
            this.Controls.Add(this.startDateTimePicker);
            this.Controls.Add(generateButton);
            this.Controls.Add(this.idTextBox);
            this.Controls.Add(idLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PolicyEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PolicyEditForm_Load);
            this.blobPermissionsPanel.ResumeLayout(false);
            this.blobPermissionsPanel.PerformLayout();
            this.queuePermissionsPanel.ResumeLayout(false);
            this.queuePermissionsPanel.PerformLayout();
            this.tablePermissionsPanel.ResumeLayout(false);
            this.tablePermissionsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox idTextBox;
        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.DateTimePicker expiryDateTimePicker;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Panel blobPermissionsPanel;
        private System.Windows.Forms.CheckBox listBlobCheckBox;
        private System.Windows.Forms.CheckBox deleteBlobCheckBox;
        private System.Windows.Forms.CheckBox writeBlobCheckBox;
        private System.Windows.Forms.CheckBox readBlobCheckBox;
        private System.Windows.Forms.Panel queuePermissionsPanel;
        private System.Windows.Forms.CheckBox updateQueueCheckBox;
        private System.Windows.Forms.CheckBox processQueueCheckBox;
        private System.Windows.Forms.CheckBox addQueueCheckBox;
        private System.Windows.Forms.CheckBox readQueueCheckBox;
        private System.Windows.Forms.Panel tablePermissionsPanel;
        private System.Windows.Forms.CheckBox updateTableCheckBox;
        private System.Windows.Forms.CheckBox deleteTableCheckBox;
        private System.Windows.Forms.CheckBox addTableCheckBox;
        private System.Windows.Forms.CheckBox queryTableCheckBox;
    }
}
