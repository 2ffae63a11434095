namespace TalraRo.CloudXplorer.UI
{
    partial class InstallLicenseForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallLicenseForm));
            this.keyTextBox = new System.Windows.Forms.TextBox();
            this.installButton = new System.Windows.Forms.Button();
            this.userLicenseRadioButton = new System.Windows.Forms.RadioButton();
            System.Windows.Forms.Label keyLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button closeButton = new System.Windows.Forms.Button();
            System.Windows.Forms.RadioButton serverLicenseRadioButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // keyLabel
            // 
            resources.ApplyResources(keyLabel, "keyLabel");
            keyLabel.Name = "keyLabel";
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // serverLicenseRadioButton
            // 
            resources.ApplyResources(serverLicenseRadioButton, "serverLicenseRadioButton");
            serverLicenseRadioButton.Name = "serverLicenseRadioButton";
            serverLicenseRadioButton.UseVisualStyleBackColor = true;
            // 
            // keyTextBox
            // 
            resources.ApplyResources(this.keyTextBox, "keyTextBox");
            this.keyTextBox.Name = "keyTextBox";
            this.keyTextBox.TextChanged += new System.EventHandler(this.keyTextBox_TextChanged);
            // 
            // installButton
            // 
            resources.ApplyResources(this.installButton, "installButton");
            this.installButton.Name = "installButton";
            this.installButton.UseVisualStyleBackColor = true;
            this.installButton.Click += new System.EventHandler(this.installButton_Click);
            // 
            // userLicenseRadioButton
            // 
            resources.ApplyResources(this.userLicenseRadioButton, "userLicenseRadioButton");
            this.userLicenseRadioButton.Checked = true;
            this.userLicenseRadioButton.Name = "userLicenseRadioButton";
            this.userLicenseRadioButton.TabStop = true;
            this.userLicenseRadioButton.UseVisualStyleBackColor = true;
            // 
            // InstallLicenseForm
            // 
            this.AcceptButton = this.installButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = closeButton;
            this.Controls.Add(serverLicenseRadioButton);
            this.Controls.Add(this.userLicenseRadioButton);
            this.Controls.Add(closeButton);
            this.Controls.Add(this.installButton);
            this.Controls.Add(this.keyTextBox);
            this.Controls.Add(keyLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstallLicenseForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.InstallLicenseForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox keyTextBox;
        private System.Windows.Forms.Button installButton;
        private System.Windows.Forms.RadioButton userLicenseRadioButton;
    }
}
