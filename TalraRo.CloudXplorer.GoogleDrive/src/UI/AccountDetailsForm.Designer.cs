namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    internal partial class AccountDetailsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountDetailsForm));
            this.groupNameComboBox = new System.Windows.Forms.ComboBox();
            this.displayNameTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.readOnlyCheckBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label groupNameLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label displayNameLabel = new System.Windows.Forms.Label();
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
            // groupNameComboBox
            // 
            resources.ApplyResources(this.groupNameComboBox, "groupNameComboBox");
            this.groupNameComboBox.Name = "groupNameComboBox";
            // 
            // displayNameTextBox
            // 
            resources.ApplyResources(this.displayNameTextBox, "displayNameTextBox");
            this.displayNameTextBox.Name = "displayNameTextBox";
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
            // AccountDetailsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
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

        #endregion

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox displayNameTextBox;
        private System.Windows.Forms.ComboBox groupNameComboBox;
        private System.Windows.Forms.CheckBox readOnlyCheckBox;
    }
}
