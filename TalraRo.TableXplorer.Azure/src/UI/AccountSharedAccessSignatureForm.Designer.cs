namespace TalraRo.TableXplorer.Azure.UI {
    partial class AccountSharedAccessSignatureForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountSharedAccessSignatureForm));
            this.startLabel = new System.Windows.Forms.Label();
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.expiryLabel = new System.Windows.Forms.Label();
            this.listCheckBox = new System.Windows.Forms.CheckBox();
            this.deleteCheckBox = new System.Windows.Forms.CheckBox();
            this.writeCheckBox = new System.Windows.Forms.CheckBox();
            this.readCheckBox = new System.Windows.Forms.CheckBox();
            this.expiryDateTimePicker = new System.Windows.Forms.DateTimePicker();
            System.Windows.Forms.Button closeButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label apiVersionLabel = new System.Windows.Forms.Label();
            this.apiVersionComboBox = new System.Windows.Forms.ComboBox();
            this.createCheckBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label protocolLabel = new System.Windows.Forms.Label();
            this.protocolComboBox = new System.Windows.Forms.ComboBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            System.Windows.Forms.Label ipRangeToLabel = new System.Windows.Forms.Label();
            this.ipRangeToTextBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label ipRangeLabel = new System.Windows.Forms.Label();
            this.ipRangeFromTextBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label permissionsLabel = new System.Windows.Forms.Label();
            this.signatureTextBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Button copyClipboardButton = new System.Windows.Forms.Button();
            this.addCheckBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label resourcesLabel = new System.Windows.Forms.Label();
            this.entityResourceCheckBox = new System.Windows.Forms.CheckBox();
            this.tableResourceCheckBox = new System.Windows.Forms.CheckBox();
            this.serviceResourceCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // startLabel
            // 
            resources.ApplyResources(this.startLabel, "startLabel");
            this.startLabel.Name = "startLabel";
            // 
            // startDateTimePicker
            // 
            this.startDateTimePicker.Checked = false;
            resources.ApplyResources(this.startDateTimePicker, "startDateTimePicker");
            this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDateTimePicker.Name = "startDateTimePicker";
            this.startDateTimePicker.ShowCheckBox = true;
            this.startDateTimePicker.ValueChanged += new System.EventHandler(this.startDateTimePicker_ValueChanged);
            // 
            // expiryLabel
            // 
            resources.ApplyResources(this.expiryLabel, "expiryLabel");
            this.expiryLabel.Name = "expiryLabel";
            // 
            // listCheckBox
            // 
            resources.ApplyResources(this.listCheckBox, "listCheckBox");
            this.listCheckBox.Name = "listCheckBox";
            this.listCheckBox.UseVisualStyleBackColor = true;
            this.listCheckBox.CheckedChanged += new System.EventHandler(this.listCheckBox_CheckedChanged);
            // 
            // deleteCheckBox
            // 
            resources.ApplyResources(this.deleteCheckBox, "deleteCheckBox");
            this.deleteCheckBox.Name = "deleteCheckBox";
            this.deleteCheckBox.UseVisualStyleBackColor = true;
            this.deleteCheckBox.CheckedChanged += new System.EventHandler(this.deleteCheckBox_CheckedChanged);
            // 
            // writeCheckBox
            // 
            resources.ApplyResources(this.writeCheckBox, "writeCheckBox");
            this.writeCheckBox.Name = "writeCheckBox";
            this.writeCheckBox.UseVisualStyleBackColor = true;
            this.writeCheckBox.CheckedChanged += new System.EventHandler(this.writeCheckBox_CheckedChanged);
            // 
            // readCheckBox
            // 
            resources.ApplyResources(this.readCheckBox, "readCheckBox");
            this.readCheckBox.Name = "readCheckBox";
            this.readCheckBox.UseVisualStyleBackColor = true;
            this.readCheckBox.CheckedChanged += new System.EventHandler(this.readCheckBox_CheckedChanged);
            // 
            // expiryDateTimePicker
            // 
            resources.ApplyResources(this.expiryDateTimePicker, "expiryDateTimePicker");
            this.expiryDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.expiryDateTimePicker.Name = "expiryDateTimePicker";
            this.expiryDateTimePicker.ValueChanged += new System.EventHandler(this.expiryDateTimePicker_ValueChanged);
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // apiVersionLabel
            // 
            resources.ApplyResources(apiVersionLabel, "apiVersionLabel");
            apiVersionLabel.Name = "apiVersionLabel";
            // 
            // apiVersionComboBox
            // 
            this.apiVersionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.apiVersionComboBox.Items.AddRange(new object[] {
            resources.GetString("apiVersionComboBox.Items")});
            resources.ApplyResources(this.apiVersionComboBox, "apiVersionComboBox");
            this.apiVersionComboBox.Name = "apiVersionComboBox";
            this.apiVersionComboBox.SelectedIndexChanged += new System.EventHandler(this.apiVersionComboBox_SelectedIndexChanged);
            // 
            // createCheckBox
            // 
            resources.ApplyResources(this.createCheckBox, "createCheckBox");
            this.createCheckBox.Name = "createCheckBox";
            this.createCheckBox.UseVisualStyleBackColor = true;
            this.createCheckBox.CheckedChanged += new System.EventHandler(this.createCheckBox_CheckedChanged);
            // 
            // protocolLabel
            // 
            resources.ApplyResources(protocolLabel, "protocolLabel");
            protocolLabel.Name = "protocolLabel";
            // 
            // protocolComboBox
            // 
            this.protocolComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.protocolComboBox.Items.AddRange(new object[] {
            resources.GetString("protocolComboBox.Items"),
            resources.GetString("protocolComboBox.Items1")});
            resources.ApplyResources(this.protocolComboBox, "protocolComboBox");
            this.protocolComboBox.Name = "protocolComboBox";
            this.protocolComboBox.SelectedIndexChanged += new System.EventHandler(this.protocolComboBox_SelectedIndexChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ipRangeToLabel
            // 
            resources.ApplyResources(ipRangeToLabel, "ipRangeToLabel");
            ipRangeToLabel.Name = "ipRangeToLabel";
            // 
            // ipRangeToTextBox
            // 
            this.errorProvider.SetIconPadding(this.ipRangeToTextBox, ((int)(resources.GetObject("ipRangeToTextBox.IconPadding"))));
            resources.ApplyResources(this.ipRangeToTextBox, "ipRangeToTextBox");
            this.ipRangeToTextBox.Name = "ipRangeToTextBox";
            this.ipRangeToTextBox.TextChanged += new System.EventHandler(this.ipRangeToTextBox_TextChanged);
            // 
            // ipRangeLabel
            // 
            resources.ApplyResources(ipRangeLabel, "ipRangeLabel");
            ipRangeLabel.Name = "ipRangeLabel";
            // 
            // ipRangeFromTextBox
            // 
            resources.ApplyResources(this.ipRangeFromTextBox, "ipRangeFromTextBox");
            this.ipRangeFromTextBox.Name = "ipRangeFromTextBox";
            this.ipRangeFromTextBox.TextChanged += new System.EventHandler(this.ipRangeFromTextBox_TextChanged);
            // 
            // permissionsLabel
            // 
            resources.ApplyResources(permissionsLabel, "permissionsLabel");
            permissionsLabel.Name = "permissionsLabel";
            // 
            // signatureTextBox
            // 
            this.signatureTextBox.AcceptsReturn = true;
            resources.ApplyResources(this.signatureTextBox, "signatureTextBox");
            this.signatureTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.signatureTextBox.Name = "signatureTextBox";
            this.signatureTextBox.ReadOnly = true;
            this.signatureTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.signatureTextBox_KeyDown);
            // 
            // copyClipboardButton
            // 
            resources.ApplyResources(copyClipboardButton, "copyClipboardButton");
            copyClipboardButton.Name = "copyClipboardButton";
            copyClipboardButton.UseVisualStyleBackColor = true;
            copyClipboardButton.Click += new System.EventHandler(this.copyClipboardButton_Click);
            // 
            // addCheckBox
            // 
            resources.ApplyResources(this.addCheckBox, "addCheckBox");
            this.addCheckBox.Name = "addCheckBox";
            this.addCheckBox.UseVisualStyleBackColor = true;
            this.addCheckBox.CheckedChanged += new System.EventHandler(this.addCheckBox_CheckedChanged);
            // 
            // resourcesLabel
            // 
            resources.ApplyResources(resourcesLabel, "resourcesLabel");
            resourcesLabel.Name = "resourcesLabel";
            // 
            // serviceResourceCheckBox
            // 
            resources.ApplyResources(this.serviceResourceCheckBox, "serviceResourceCheckBox");
            this.serviceResourceCheckBox.Name = "serviceResourceCheckBox";
            this.serviceResourceCheckBox.UseVisualStyleBackColor = true;
            this.serviceResourceCheckBox.CheckedChanged += new System.EventHandler(this.serviceResourceCheckBox_CheckedChanged);
            // 
            // tableResourceCheckBox
            // 
            resources.ApplyResources(this.tableResourceCheckBox, "tableResourceCheckBox");
            this.tableResourceCheckBox.Name = "tableResourceCheckBox";
            this.tableResourceCheckBox.UseVisualStyleBackColor = true;
            this.tableResourceCheckBox.CheckedChanged += new System.EventHandler(this.tableResourceCheckBox_CheckedChanged);
            // 
            // entityResourceCheckBox
            // 
            resources.ApplyResources(this.entityResourceCheckBox, "entityResourceCheckBox");
            this.entityResourceCheckBox.Name = "entityResourceCheckBox";
            this.entityResourceCheckBox.UseVisualStyleBackColor = true;
            this.entityResourceCheckBox.CheckedChanged += new System.EventHandler(this.entityResourceCheckBox_CheckedChanged);
            // 
            // AccountSharedAccessSignatureForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = closeButton;
            this.Controls.Add(this.entityResourceCheckBox);
            this.Controls.Add(this.tableResourceCheckBox);
            this.Controls.Add(this.serviceResourceCheckBox);
            this.Controls.Add(resourcesLabel);
            this.Controls.Add(this.addCheckBox);
            this.Controls.Add(copyClipboardButton);
            this.Controls.Add(this.signatureTextBox);
            this.Controls.Add(this.ipRangeToTextBox);
            this.Controls.Add(this.ipRangeFromTextBox);
            this.Controls.Add(ipRangeToLabel);
            this.Controls.Add(ipRangeLabel);
            this.Controls.Add(this.protocolComboBox);
            this.Controls.Add(protocolLabel);
            this.Controls.Add(this.createCheckBox);
            this.Controls.Add(this.apiVersionComboBox);
            this.Controls.Add(apiVersionLabel);
            this.Controls.Add(closeButton);
            this.Controls.Add(this.expiryLabel);
            this.Controls.Add(this.listCheckBox);
            this.Controls.Add(this.deleteCheckBox);
            this.Controls.Add(this.writeCheckBox);
            this.Controls.Add(this.readCheckBox);
            this.Controls.Add(permissionsLabel);
            this.Controls.Add(this.expiryDateTimePicker);
            this.Controls.Add(this.startLabel);
            this.Controls.Add(this.startDateTimePicker);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccountSharedAccessSignatureForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AccountSharedAccessSignatureForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.CheckBox listCheckBox;
        private System.Windows.Forms.CheckBox deleteCheckBox;
        private System.Windows.Forms.CheckBox writeCheckBox;
        private System.Windows.Forms.CheckBox readCheckBox;
        private System.Windows.Forms.DateTimePicker expiryDateTimePicker;
        private System.Windows.Forms.ComboBox apiVersionComboBox;
        private System.Windows.Forms.CheckBox createCheckBox;
        private System.Windows.Forms.ComboBox protocolComboBox;
        private System.Windows.Forms.Label startLabel;
        private System.Windows.Forms.Label expiryLabel;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.TextBox ipRangeToTextBox;
        private System.Windows.Forms.TextBox ipRangeFromTextBox;
        private System.Windows.Forms.TextBox signatureTextBox;
        private System.Windows.Forms.CheckBox addCheckBox;
        private System.Windows.Forms.CheckBox entityResourceCheckBox;
        private System.Windows.Forms.CheckBox tableResourceCheckBox;
        private System.Windows.Forms.CheckBox serviceResourceCheckBox;
    }
}
