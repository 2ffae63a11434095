namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    sealed partial class DevStorageAccountDetailsForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox accKeyTextBox;
        private System.Windows.Forms.TextBox accNameTextBox;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.CheckBox readOnlyCheckBox;
        private System.Windows.Forms.CheckBox useSecondaryEndpointCheckBox;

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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DevStorageAccountDetailsForm));
            useSecondaryEndpointCheckBox = new System.Windows.Forms.CheckBox();
            readOnlyCheckBox = new System.Windows.Forms.CheckBox();
            accKeyTextBox = new System.Windows.Forms.TextBox();
            accNameTextBox = new System.Windows.Forms.TextBox();
            okButton = new System.Windows.Forms.Button();
            errorProvider = new System.Windows.Forms.ErrorProvider();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.GroupBox detailsGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label accKeyLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label nameLabel = new System.Windows.Forms.Label();
            detailsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(errorProvider)).BeginInit();
            SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(cancelButton_Click);
            // 
            // detailsGroupBox
            // 
            detailsGroupBox.Controls.Add(useSecondaryEndpointCheckBox);
            detailsGroupBox.Controls.Add(readOnlyCheckBox);
            detailsGroupBox.Controls.Add(accKeyTextBox);
            detailsGroupBox.Controls.Add(accKeyLabel);
            detailsGroupBox.Controls.Add(accNameTextBox);
            detailsGroupBox.Controls.Add(nameLabel);
            resources.ApplyResources(detailsGroupBox, "generalGroupBox");
            detailsGroupBox.Name = "generalGroupBox";
            detailsGroupBox.TabStop = false;
            // 
            // useSecondaryEndpointCheckBox
            // 
            resources.ApplyResources(useSecondaryEndpointCheckBox, "useSecondaryEndpointCheckBox");
            useSecondaryEndpointCheckBox.Name = "useSecondaryEndpointCheckBox";
            useSecondaryEndpointCheckBox.UseVisualStyleBackColor = true;
            // 
            // readOnlyCheckBox
            // 
            resources.ApplyResources(readOnlyCheckBox, "readOnlyCheckBox");
            readOnlyCheckBox.Name = "readOnlyCheckBox";
            readOnlyCheckBox.UseVisualStyleBackColor = true;
            // 
            // accKeyTextBox
            // 
            errorProvider.SetIconPadding(accKeyTextBox, ((int)(resources.GetObject("accKeyTextBox.IconPadding"))));
            resources.ApplyResources(accKeyTextBox, "accKeyTextBox");
            accKeyTextBox.Name = "accKeyTextBox";
            accKeyTextBox.TextChanged += new System.EventHandler(accKeyTextBox_TextChanged);
            // 
            // accKeyLabel
            // 
            resources.ApplyResources(accKeyLabel, "accKeyLabel");
            accKeyLabel.Name = "accKeyLabel";
            // 
            // accNameTextBox
            // 
            resources.ApplyResources(accNameTextBox, "accNameTextBox");
            accNameTextBox.Name = "accNameTextBox";
            accNameTextBox.TextChanged += new System.EventHandler(accNameTextBox_TextChanged);
            // 
            // nameLabel
            // 
            resources.ApplyResources(nameLabel, "nameLabel");
            nameLabel.Name = "nameLabel";
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(okButton_Click);
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            resources.ApplyResources(errorProvider, "errorProvider");
            // 
            // DevStorageAccountDetailsForm
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(detailsGroupBox);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DevStorageAccountDetailsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new System.EventHandler(AzureDevAccountDetailsForm_Load);
            detailsGroupBox.ResumeLayout(false);
            detailsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(errorProvider)).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
