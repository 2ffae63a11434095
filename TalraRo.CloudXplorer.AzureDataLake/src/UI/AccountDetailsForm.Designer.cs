namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    partial class AccountDetailsForm
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountDetailsForm));
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label groupNameLabel;
            System.Windows.Forms.Label displayNameLabel;
            System.Windows.Forms.GroupBox accGroupBox;
            System.Windows.Forms.Label tenantLabel;
            System.Windows.Forms.Label accNameLabel;
            this.tenantTextBox = new System.Windows.Forms.TextBox();
            this.readOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.accNameTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.groupNameComboBox = new System.Windows.Forms.ComboBox();
            this.displayNameTextBox = new System.Windows.Forms.TextBox();
            cancelButton = new System.Windows.Forms.Button();
            groupNameLabel = new System.Windows.Forms.Label();
            displayNameLabel = new System.Windows.Forms.Label();
            accGroupBox = new System.Windows.Forms.GroupBox();
            tenantLabel = new System.Windows.Forms.Label();
            accNameLabel = new System.Windows.Forms.Label();
            accGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(cancelButton, "cancelButton");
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
            // accGroupBox
            // 
            accGroupBox.Controls.Add(tenantLabel);
            accGroupBox.Controls.Add(this.tenantTextBox);
            accGroupBox.Controls.Add(this.readOnlyCheckBox);
            accGroupBox.Controls.Add(accNameLabel);
            accGroupBox.Controls.Add(this.accNameTextBox);
            resources.ApplyResources(accGroupBox, "accGroupBox");
            accGroupBox.Name = "accGroupBox";
            accGroupBox.TabStop = false;
            // 
            // tenantLabel
            // 
            resources.ApplyResources(tenantLabel, "tenantLabel");
            tenantLabel.Name = "tenantLabel";
            // 
            // tenantTextBox
            // 
            resources.ApplyResources(this.tenantTextBox, "tenantTextBox");
            this.tenantTextBox.Name = "tenantTextBox";
            this.tenantTextBox.TextChanged += new System.EventHandler(this.tenantTextBox_TextChanged);
            // 
            // readOnlyCheckBox
            // 
            resources.ApplyResources(this.readOnlyCheckBox, "readOnlyCheckBox");
            this.readOnlyCheckBox.Name = "readOnlyCheckBox";
            this.readOnlyCheckBox.UseVisualStyleBackColor = true;
            // 
            // accNameLabel
            // 
            resources.ApplyResources(accNameLabel, "accNameLabel");
            accNameLabel.Name = "accNameLabel";
            // 
            // accNameTextBox
            // 
            resources.ApplyResources(this.accNameTextBox, "accNameTextBox");
            this.accNameTextBox.Name = "accNameTextBox";
            this.accNameTextBox.TextChanged += new System.EventHandler(this.accNameTextBox_TextChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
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
            // AccountDetailsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(accGroupBox);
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
            accGroupBox.ResumeLayout(false);
            accGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private System.Windows.Forms.TextBox accNameTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox displayNameTextBox;
        private System.Windows.Forms.ComboBox groupNameComboBox;
        private System.Windows.Forms.CheckBox readOnlyCheckBox;
        private System.Windows.Forms.TextBox tenantTextBox;

    }
}
