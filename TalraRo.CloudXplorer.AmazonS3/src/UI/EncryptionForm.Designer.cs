namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    partial class EncryptionForm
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

        private void InitializeComponent()
        {
            System.Windows.Forms.Button cancelButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptionForm));
            this.okButton = new System.Windows.Forms.Button();
            this.encryptionCheckBox = new System.Windows.Forms.CheckBox();
            this.encryptionPanel = new System.Windows.Forms.Panel();
            this.kmsPanel = new System.Windows.Forms.Panel();
            this.keyArnTextBox = new System.Windows.Forms.TextBox();
            this.keyComboBox = new System.Windows.Forms.ComboBox();
            this.kmsRadioButton = new System.Windows.Forms.RadioButton();
            this.aesRadioButton = new System.Windows.Forms.RadioButton();
            cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label keyLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label methodLabel = new System.Windows.Forms.Label();
            this.encryptionPanel.SuspendLayout();
            this.kmsPanel.SuspendLayout();
            this.SuspendLayout();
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
            // encryptionCheckBox
            // 
            resources.ApplyResources(this.encryptionCheckBox, "encryptionCheckBox");
            this.encryptionCheckBox.Name = "encryptionCheckBox";
            this.encryptionCheckBox.UseVisualStyleBackColor = true;
            this.encryptionCheckBox.CheckedChanged += new System.EventHandler(this.encryptionCheckBox_CheckedChanged);
            // 
            // encryptionPanel
            // 
            this.encryptionPanel.Controls.Add(this.kmsPanel);
            this.encryptionPanel.Controls.Add(this.kmsRadioButton);
            this.encryptionPanel.Controls.Add(this.aesRadioButton);
            this.encryptionPanel.Controls.Add(methodLabel);
            resources.ApplyResources(this.encryptionPanel, "encryptionPanel");
            this.encryptionPanel.Name = "encryptionPanel";
            // 
            // kmsPanel
            // 
            resources.ApplyResources(this.kmsPanel, "kmsPanel");
            this.kmsPanel.Controls.Add(this.keyArnTextBox);
            this.kmsPanel.Controls.Add(label1);
            this.kmsPanel.Controls.Add(this.keyComboBox);
            this.kmsPanel.Controls.Add(keyLabel);
            this.kmsPanel.Name = "kmsPanel";
            // 
            // keyArnTextBox
            // 
            resources.ApplyResources(this.keyArnTextBox, "keyArnTextBox");
            this.keyArnTextBox.Name = "keyArnTextBox";
            this.keyArnTextBox.TextChanged += new System.EventHandler(this.keyArnTextBox_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // keyComboBox
            // 
            this.keyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.keyComboBox.FormattingEnabled = true;
            this.keyComboBox.Items.AddRange(new object[] {
            resources.GetString("keyComboBox.Items"),
            resources.GetString("keyComboBox.Items1")});
            resources.ApplyResources(this.keyComboBox, "keyComboBox");
            this.keyComboBox.Name = "keyComboBox";
            this.keyComboBox.SelectedIndexChanged += new System.EventHandler(this.keyComboBox_SelectedIndexChanged);
            // 
            // keyLabel
            // 
            resources.ApplyResources(keyLabel, "keyLabel");
            keyLabel.Name = "keyLabel";
            // 
            // kmsRadioButton
            // 
            resources.ApplyResources(this.kmsRadioButton, "kmsRadioButton");
            this.kmsRadioButton.Name = "kmsRadioButton";
            this.kmsRadioButton.UseVisualStyleBackColor = true;
            this.kmsRadioButton.CheckedChanged += new System.EventHandler(this.kmsRadioButton_CheckedChanged);
            // 
            // aesRadioButton
            // 
            resources.ApplyResources(this.aesRadioButton, "aesRadioButton");
            this.aesRadioButton.Checked = true;
            this.aesRadioButton.Name = "aesRadioButton";
            this.aesRadioButton.TabStop = true;
            this.aesRadioButton.UseVisualStyleBackColor = true;
            this.aesRadioButton.CheckedChanged += new System.EventHandler(this.aesRadioButton_CheckedChanged);
            // 
            // methodLabel
            // 
            resources.ApplyResources(methodLabel, "methodLabel");
            methodLabel.Name = "methodLabel";
            // 
            // EncryptionForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.encryptionPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.encryptionCheckBox);
            this.Controls.Add(cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EncryptionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.EncryptionForm_Load);
            this.encryptionPanel.ResumeLayout(false);
            this.encryptionPanel.PerformLayout();
            this.kmsPanel.ResumeLayout(false);
            this.kmsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox encryptionCheckBox;
        private System.Windows.Forms.Panel encryptionPanel;
        private System.Windows.Forms.Panel kmsPanel;
        private System.Windows.Forms.TextBox keyArnTextBox;
        private System.Windows.Forms.ComboBox keyComboBox;
        private System.Windows.Forms.RadioButton kmsRadioButton;
        private System.Windows.Forms.RadioButton aesRadioButton;
        private System.Windows.Forms.Button okButton;
    }
}
