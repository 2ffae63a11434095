namespace TalraRo.TableXplorer.Azure.UI
{
    partial class AccountDetailsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Button cancelButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountDetailsForm));
            this.endpointComboBox = new System.Windows.Forms.ComboBox();
            this.endpointLabel = new System.Windows.Forms.Label();
            this.useSecondaryEndpointCheckBox = new System.Windows.Forms.CheckBox();
            this.sharedAccessUriRadioButton = new System.Windows.Forms.RadioButton();
            this.accNameKeyRadioButton = new System.Windows.Forms.RadioButton();
            this.sharedAccessUriTextBox = new System.Windows.Forms.TextBox();
            this.accNameLabel = new System.Windows.Forms.Label();
            this.accNameTextBox = new System.Windows.Forms.TextBox();
            this.accKeyLabel = new System.Windows.Forms.Label();
            this.accKeyTextBox = new System.Windows.Forms.TextBox();
            this.useHttpsCheckBox = new System.Windows.Forms.CheckBox();
            this.groupNameComboBox = new System.Windows.Forms.ComboBox();
            this.displayNameTextBox = new System.Windows.Forms.TextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label groupNameLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label displayNameLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox accGroupBox = new System.Windows.Forms.GroupBox();
            accGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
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
            // accGroupBox
            // 
            accGroupBox.Controls.Add(this.endpointComboBox);
            accGroupBox.Controls.Add(this.endpointLabel);
            accGroupBox.Controls.Add(this.useSecondaryEndpointCheckBox);
            accGroupBox.Controls.Add(this.sharedAccessUriRadioButton);
            accGroupBox.Controls.Add(this.accNameKeyRadioButton);
            accGroupBox.Controls.Add(this.sharedAccessUriTextBox);
            accGroupBox.Controls.Add(this.accNameLabel);
            accGroupBox.Controls.Add(this.accNameTextBox);
            accGroupBox.Controls.Add(this.accKeyLabel);
            accGroupBox.Controls.Add(this.accKeyTextBox);
            accGroupBox.Controls.Add(this.useHttpsCheckBox);
            resources.ApplyResources(accGroupBox, "accGroupBox");
            accGroupBox.Name = "accGroupBox";
            accGroupBox.TabStop = false;
            // 
            // endpointComboBox
            // 
            this.endpointComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.endpointComboBox.FormattingEnabled = true;
            this.endpointComboBox.Items.AddRange(new object[] {
            resources.GetString("endpointComboBox.Items"),
            resources.GetString("endpointComboBox.Items1"),
            resources.GetString("endpointComboBox.Items2")});
            resources.ApplyResources(this.endpointComboBox, "endpointComboBox");
            this.endpointComboBox.Name = "endpointComboBox";
            // 
            // endpointLabel
            // 
            resources.ApplyResources(this.endpointLabel, "endpointLabel");
            this.endpointLabel.Name = "endpointLabel";
            // 
            // useSecondaryEndpointCheckBox
            // 
            resources.ApplyResources(this.useSecondaryEndpointCheckBox, "useSecondaryEndpointCheckBox");
            this.useSecondaryEndpointCheckBox.Name = "useSecondaryEndpointCheckBox";
            this.useSecondaryEndpointCheckBox.UseVisualStyleBackColor = true;
            // 
            // sharedAccessUriRadioButton
            // 
            resources.ApplyResources(this.sharedAccessUriRadioButton, "sharedAccessUriRadioButton");
            this.sharedAccessUriRadioButton.Name = "sharedAccessUriRadioButton";
            this.sharedAccessUriRadioButton.UseVisualStyleBackColor = true;
            this.sharedAccessUriRadioButton.CheckedChanged += new System.EventHandler(this.sharedAccessUriRadioButton_CheckedChanged);
            // 
            // accNameKeyRadioButton
            // 
            resources.ApplyResources(this.accNameKeyRadioButton, "accNameKeyRadioButton");
            this.accNameKeyRadioButton.Checked = true;
            this.accNameKeyRadioButton.Name = "accNameKeyRadioButton";
            this.accNameKeyRadioButton.TabStop = true;
            this.accNameKeyRadioButton.UseVisualStyleBackColor = true;
            this.accNameKeyRadioButton.CheckedChanged += new System.EventHandler(this.accNameKeyRadioButton_CheckedChanged);
            // 
            // sharedAccessUriTextBox
            // 
            resources.ApplyResources(this.sharedAccessUriTextBox, "sharedAccessUriTextBox");
            this.errorProvider.SetIconAlignment(this.sharedAccessUriTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("sharedAccessUriTextBox.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.sharedAccessUriTextBox, ((int)(resources.GetObject("sharedAccessUriTextBox.IconPadding"))));
            this.sharedAccessUriTextBox.Name = "sharedAccessUriTextBox";
            this.sharedAccessUriTextBox.TextChanged += new System.EventHandler(this.sharedAccessUriTextBox_TextChanged);
            // 
            // accNameLabel
            // 
            resources.ApplyResources(this.accNameLabel, "accNameLabel");
            this.accNameLabel.Name = "accNameLabel";
            // 
            // accNameTextBox
            // 
            resources.ApplyResources(this.accNameTextBox, "accNameTextBox");
            this.accNameTextBox.Name = "accNameTextBox";
            this.accNameTextBox.TextChanged += new System.EventHandler(this.accNameTextBox_TextChanged);
            // 
            // accKeyLabel
            // 
            resources.ApplyResources(this.accKeyLabel, "accKeyLabel");
            this.accKeyLabel.Name = "accKeyLabel";
            // 
            // accKeyTextBox
            // 
            this.errorProvider.SetIconAlignment(this.accKeyTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("accKeyTextBox.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.accKeyTextBox, ((int)(resources.GetObject("accKeyTextBox.IconPadding"))));
            resources.ApplyResources(this.accKeyTextBox, "accKeyTextBox");
            this.accKeyTextBox.Name = "accKeyTextBox";
            this.accKeyTextBox.TextChanged += new System.EventHandler(this.accKeyTextBox_TextChanged);
            // 
            // useHttpsCheckBox
            // 
            resources.ApplyResources(this.useHttpsCheckBox, "useHttpsCheckBox");
            this.useHttpsCheckBox.Name = "useHttpsCheckBox";
            this.useHttpsCheckBox.UseVisualStyleBackColor = true;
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
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.CheckBox useHttpsCheckBox;
        private System.Windows.Forms.TextBox accKeyTextBox;
        private System.Windows.Forms.TextBox accNameTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox displayNameTextBox;
        private System.Windows.Forms.ComboBox groupNameComboBox;
        private System.Windows.Forms.Label accKeyLabel;
        private System.Windows.Forms.Label accNameLabel;
        private System.Windows.Forms.TextBox sharedAccessUriTextBox;
        private System.Windows.Forms.RadioButton sharedAccessUriRadioButton;
        private System.Windows.Forms.RadioButton accNameKeyRadioButton;
        private System.Windows.Forms.CheckBox useSecondaryEndpointCheckBox;
        private System.Windows.Forms.ComboBox endpointComboBox;
        private System.Windows.Forms.Label endpointLabel;
    }
}
