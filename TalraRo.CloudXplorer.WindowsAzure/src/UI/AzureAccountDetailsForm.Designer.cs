namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    partial class AzureAccountDetailsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.CheckBox useHttpsCheckBox;
        private System.Windows.Forms.TextBox accKeyTextBox;
        private System.Windows.Forms.TextBox accNameTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox displayNameTextBox;
        private System.Windows.Forms.TextBox domainTextBox;
        private System.Windows.Forms.BindingSource bindingSource;
        private System.Windows.Forms.ComboBox groupNameComboBox;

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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.GroupBox generalGroupBox;
            System.Windows.Forms.Label accKeyLabel;
            System.Windows.Forms.Label nameLabel;
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.GroupBox groupBox;
            System.Windows.Forms.Label groupNameLabel;
            System.Windows.Forms.Label domainLabel;
            System.Windows.Forms.Label displayNameLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AzureAccountDetailsForm));
            this.useHttpsCheckBox = new System.Windows.Forms.CheckBox();
            this.accKeyTextBox = new System.Windows.Forms.TextBox();
            this.accNameTextBox = new System.Windows.Forms.TextBox();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.displayNameTextBox = new System.Windows.Forms.TextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.okButton = new System.Windows.Forms.Button();
            this.groupNameComboBox = new System.Windows.Forms.ComboBox();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            generalGroupBox = new System.Windows.Forms.GroupBox();
            accKeyLabel = new System.Windows.Forms.Label();
            nameLabel = new System.Windows.Forms.Label();
            cancelButton = new System.Windows.Forms.Button();
            groupBox = new System.Windows.Forms.GroupBox();
            groupNameLabel = new System.Windows.Forms.Label();
            domainLabel = new System.Windows.Forms.Label();
            displayNameLabel = new System.Windows.Forms.Label();
            generalGroupBox.SuspendLayout();
            groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // generalGroupBox
            // 
            generalGroupBox.Controls.Add(this.useHttpsCheckBox);
            generalGroupBox.Controls.Add(this.accKeyTextBox);
            generalGroupBox.Controls.Add(accKeyLabel);
            generalGroupBox.Controls.Add(this.accNameTextBox);
            generalGroupBox.Controls.Add(nameLabel);
            resources.ApplyResources(generalGroupBox, "generalGroupBox");
            generalGroupBox.Name = "generalGroupBox";
            generalGroupBox.TabStop = false;
            // 
            // useHttpsCheckBox
            // 
            resources.ApplyResources(this.useHttpsCheckBox, "useHttpsCheckBox");
            this.useHttpsCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "UseHttps", true));
            this.useHttpsCheckBox.Name = "useHttpsCheckBox";
            this.useHttpsCheckBox.UseVisualStyleBackColor = true;
            // 
            // accKeyTextBox
            // 
            this.accKeyTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "AccountKey", true));
            this.errorProvider.SetIconPadding(this.accKeyTextBox, ((int)(resources.GetObject("accKeyTextBox.IconPadding"))));
            resources.ApplyResources(this.accKeyTextBox, "accKeyTextBox");
            this.accKeyTextBox.Name = "accKeyTextBox";
            this.accKeyTextBox.TextChanged += new System.EventHandler(this.accKeyTextBox_TextChanged);
            // 
            // accKeyLabel
            // 
            resources.ApplyResources(accKeyLabel, "accKeyLabel");
            accKeyLabel.Name = "accKeyLabel";
            // 
            // accNameTextBox
            // 
            this.accNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "AccountName", true));
            resources.ApplyResources(this.accNameTextBox, "accNameTextBox");
            this.accNameTextBox.Name = "accNameTextBox";
            this.accNameTextBox.TextChanged += new System.EventHandler(this.accNameTextBox_TextChanged);
            // 
            // nameLabel
            // 
            resources.ApplyResources(nameLabel, "nameLabel");
            nameLabel.Name = "nameLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // groupBox
            // 
            groupBox.Controls.Add(this.groupNameComboBox);
            groupBox.Controls.Add(groupNameLabel);
            groupBox.Controls.Add(this.domainTextBox);
            groupBox.Controls.Add(domainLabel);
            groupBox.Controls.Add(this.displayNameTextBox);
            groupBox.Controls.Add(displayNameLabel);
            resources.ApplyResources(groupBox, "groupBox");
            groupBox.Name = "groupBox";
            groupBox.TabStop = false;
            // 
            // domainTextBox
            // 
            this.domainTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "DomainName", true));
            resources.ApplyResources(this.domainTextBox, "domainTextBox");
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.TextChanged += new System.EventHandler(this.domainTextBox_TextChanged);
            // 
            // domainLabel
            // 
            resources.ApplyResources(domainLabel, "domainLabel");
            domainLabel.Name = "domainLabel";
            // 
            // displayNameTextBox
            // 
            this.displayNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "DisplayName", true));
            resources.ApplyResources(this.displayNameTextBox, "displayNameTextBox");
            this.displayNameTextBox.Name = "displayNameTextBox";
            // 
            // displayNameLabel
            // 
            resources.ApplyResources(displayNameLabel, "displayNameLabel");
            displayNameLabel.Name = "displayNameLabel";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // groupNameLabel
            // 
            resources.ApplyResources(groupNameLabel, "groupNameLabel");
            groupNameLabel.Name = "groupNameLabel";
            // 
            // groupNameComboBox
            // 
            this.groupNameComboBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "GroupName", true));
            resources.ApplyResources(this.groupNameComboBox, "groupNameComboBox");
            this.groupNameComboBox.Name = "groupNameComboBox";
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(TalraRo.CloudXplorer.WindowsAzure.UI.AzureAccountDetailsModel);
            // 
            // AzureAccountDetailsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(groupBox);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(generalGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AzureAccountDetailsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AccountDetailsForm_Load);
            generalGroupBox.ResumeLayout(false);
            generalGroupBox.PerformLayout();
            groupBox.ResumeLayout(false);
            groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
