namespace TalraRo.CloudXplorer.AzureFiles.UI {
    partial class PolicyEditForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolicyEditForm));
            this.idTextBox = new System.Windows.Forms.TextBox();
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.expiryDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.readCheckBox = new System.Windows.Forms.CheckBox();
            this.writeCheckBox = new System.Windows.Forms.CheckBox();
            this.deleteCheckBox = new System.Windows.Forms.CheckBox();
            this.listCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.createCheckBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label idLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button generateButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label permissionsLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label startLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label expiryLabel = new System.Windows.Forms.Label();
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
            // readCheckBox
            // 
            resources.ApplyResources(this.readCheckBox, "readCheckBox");
            this.readCheckBox.Name = "readCheckBox";
            this.readCheckBox.UseVisualStyleBackColor = true;
            // 
            // writeCheckBox
            // 
            resources.ApplyResources(this.writeCheckBox, "writeCheckBox");
            this.writeCheckBox.Name = "writeCheckBox";
            this.writeCheckBox.UseVisualStyleBackColor = true;
            // 
            // deleteCheckBox
            // 
            resources.ApplyResources(this.deleteCheckBox, "deleteCheckBox");
            this.deleteCheckBox.Name = "deleteCheckBox";
            this.deleteCheckBox.UseVisualStyleBackColor = true;
            // 
            // listCheckBox
            // 
            resources.ApplyResources(this.listCheckBox, "listCheckBox");
            this.listCheckBox.Name = "listCheckBox";
            this.listCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // createCheckBox
            // 
            resources.ApplyResources(this.createCheckBox, "createCheckBox");
            this.createCheckBox.Name = "createCheckBox";
            this.createCheckBox.UseVisualStyleBackColor = true;
            // 
            // PolicyEditForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.createCheckBox);
            this.Controls.Add(expiryLabel);
            this.Controls.Add(startLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.listCheckBox);
            this.Controls.Add(this.deleteCheckBox);
            this.Controls.Add(this.writeCheckBox);
            this.Controls.Add(this.readCheckBox);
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
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox idTextBox;
        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.DateTimePicker expiryDateTimePicker;
        private System.Windows.Forms.CheckBox readCheckBox;
        private System.Windows.Forms.CheckBox writeCheckBox;
        private System.Windows.Forms.CheckBox deleteCheckBox;
        private System.Windows.Forms.CheckBox listCheckBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox createCheckBox;
    }
}
