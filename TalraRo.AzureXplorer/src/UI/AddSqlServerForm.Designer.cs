namespace TalraRo.AzureXplorer.UI
{
    partial class AddSqlServerForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox locationComboBox;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.TextBox loginTextBox;
        private System.Windows.Forms.Button okButton;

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
            System.Windows.Forms.Label locationLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddSqlServerForm));
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.loginTextBox = new System.Windows.Forms.TextBox();
            this.locationComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            locationLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox groupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label passwordLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label loginLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            groupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // locationLabel
            //
            resources.ApplyResources(locationLabel, "locationLabel");
            locationLabel.Name = "locationLabel";
            //
            // groupBox
            //
            groupBox.Controls.Add(this.passwordTextBox);
            groupBox.Controls.Add(passwordLabel);
            groupBox.Controls.Add(this.loginTextBox);
            groupBox.Controls.Add(loginLabel);
            resources.ApplyResources(groupBox, "groupBox");
            groupBox.Name = "groupBox";
            groupBox.TabStop = false;
            //
            // passwordTextBox
            //
            resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.UseSystemPasswordChar = true;
            this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
            //
            // passwordLabel
            //
            resources.ApplyResources(passwordLabel, "passwordLabel");
            passwordLabel.Name = "passwordLabel";
            //
            // loginTextBox
            //
            resources.ApplyResources(this.loginTextBox, "loginTextBox");
            this.loginTextBox.Name = "loginTextBox";
            this.loginTextBox.TextChanged += new System.EventHandler(this.loginTextBox_TextChanged);
            //
            // loginLabel
            //
            resources.ApplyResources(loginLabel, "loginLabel");
            loginLabel.Name = "loginLabel";
            //
            // cancelButton
            //
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            //
            // locationComboBox
            //
            this.locationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.locationComboBox.Items.AddRange(new object[] {
                resources.GetString("locationComboBox.Items"),
                resources.GetString("locationComboBox.Items1"),
                resources.GetString("locationComboBox.Items2"),
                resources.GetString("locationComboBox.Items3"),
                resources.GetString("locationComboBox.Items4"),
                resources.GetString("locationComboBox.Items5")});
            resources.ApplyResources(this.locationComboBox, "locationComboBox");
            this.locationComboBox.Name = "locationComboBox";
            this.locationComboBox.SelectedIndexChanged += new System.EventHandler(this.locationComboBox_SelectedIndexChanged);
            //
            // okButton
            //
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            //
            // AddSqlServerForm
            //
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(groupBox);
            this.Controls.Add(this.locationComboBox);
            this.Controls.Add(locationLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddSqlServerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CreateSqlServer_Load);
            groupBox.ResumeLayout(false);
            groupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
