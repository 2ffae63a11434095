namespace TalraRo.CloudXplorer.OneDrive.UI
{
    partial class AccountDetailsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountDetailsForm));
            this.groupNameComboBox = new System.Windows.Forms.ComboBox();
            this.displayNameTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.readOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.businessCheckBox = new System.Windows.Forms.CheckBox();
            this.tenantTextBox = new System.Windows.Forms.TextBox();
            this.tenantSuffixLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label groupNameLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label displayNameLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label tenantLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // groupNameLabel
            // 
            resources.ApplyResources(groupNameLabel, "groupNameLabel");
            groupNameLabel.Name = "groupNameLabel";
            // 
            // displayNameLabel
            // 
            resources.ApplyResources(displayNameLabel, "displayNameLabel");
            displayNameLabel.Name = "displayNameLabel";
            // 
            // tenantLabel
            // 
            resources.ApplyResources(tenantLabel, "tenantLabel");
            tenantLabel.Name = "tenantLabel";
            // 
            // groupNameComboBox
            // 
            resources.ApplyResources(this.groupNameComboBox, "groupNameComboBox");
            this.groupNameComboBox.Name = "groupNameComboBox";
            // 
            // displayNameTextBox
            // 
            resources.ApplyResources(this.displayNameTextBox, "displayNameTextBox");
            this.displayNameTextBox.Name = "displayNameTextBox";
            this.displayNameTextBox.TextChanged += new System.EventHandler(this.displayNameTextBox_TextChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // readOnlyCheckBox
            // 
            resources.ApplyResources(this.readOnlyCheckBox, "readOnlyCheckBox");
            this.readOnlyCheckBox.Name = "readOnlyCheckBox";
            this.readOnlyCheckBox.UseVisualStyleBackColor = true;
            // 
            // businessCheckBox
            // 
            resources.ApplyResources(this.businessCheckBox, "businessCheckBox");
            this.businessCheckBox.Name = "businessCheckBox";
            this.businessCheckBox.UseVisualStyleBackColor = true;
            this.businessCheckBox.CheckedChanged += new System.EventHandler(this.businessCheckBox_CheckedChanged);
            // 
            // tenantTextBox
            // 
            resources.ApplyResources(this.tenantTextBox, "tenantTextBox");
            this.tenantTextBox.Name = "tenantTextBox";
            this.tenantTextBox.TextChanged += new System.EventHandler(this.tenantTextBox_TextChanged);
            // 
            // tenantSuffixLabel
            // 
            resources.ApplyResources(this.tenantSuffixLabel, "tenantSuffixLabel");
            this.tenantSuffixLabel.Name = "tenantSuffixLabel";
            // 
            // AccountDetailsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.tenantSuffixLabel);
            this.Controls.Add(this.tenantTextBox);
            this.Controls.Add(tenantLabel);
            this.Controls.Add(this.businessCheckBox);
            this.Controls.Add(this.readOnlyCheckBox);
            this.Controls.Add(this.groupNameComboBox);
            this.Controls.Add(groupNameLabel);
            this.Controls.Add(this.displayNameTextBox);
            this.Controls.Add(displayNameLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccountDetailsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AccountDetailsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox displayNameTextBox;
        private System.Windows.Forms.ComboBox groupNameComboBox;
        private System.Windows.Forms.CheckBox readOnlyCheckBox;
        private System.Windows.Forms.CheckBox businessCheckBox;
        private System.Windows.Forms.TextBox tenantTextBox;
        private System.Windows.Forms.Label tenantSuffixLabel;
    }
}
