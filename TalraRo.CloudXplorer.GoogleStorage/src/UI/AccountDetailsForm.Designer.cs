namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	partial class AccountDetailsForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.TextBox displayNameTextBox;
		private System.Windows.Forms.ComboBox groupNameComboBox;
		private System.Windows.Forms.TextBox projectIdTextBox;
		private System.Windows.Forms.TextBox accountKeyTextBox;
		private System.Windows.Forms.CheckBox readOnlyCheckBox;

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountDetailsForm));
			this.readOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.projectIdTextBox = new System.Windows.Forms.TextBox();
			this.accountKeyTextBox = new System.Windows.Forms.TextBox();
			this.groupNameComboBox = new System.Windows.Forms.ComboBox();
			this.displayNameTextBox = new System.Windows.Forms.TextBox();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.okButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Label groupNameLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label displayNameLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.GroupBox accGroupBox = new System.Windows.Forms.GroupBox();
			System.Windows.Forms.Label projectIdLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label accountKeyLabel = new System.Windows.Forms.Label();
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
			accGroupBox.Controls.Add(this.readOnlyCheckBox);
			accGroupBox.Controls.Add(projectIdLabel);
			accGroupBox.Controls.Add(this.projectIdTextBox);
			accGroupBox.Controls.Add(accountKeyLabel);
			accGroupBox.Controls.Add(this.accountKeyTextBox);
			resources.ApplyResources(accGroupBox, "accGroupBox");
			accGroupBox.Name = "accGroupBox";
			accGroupBox.TabStop = false;
			// 
			// readOnlyCheckBox
			// 
			resources.ApplyResources(this.readOnlyCheckBox, "readOnlyCheckBox");
			this.readOnlyCheckBox.Name = "readOnlyCheckBox";
			this.readOnlyCheckBox.UseVisualStyleBackColor = true;
			// 
			// projectIdLabel
			// 
			resources.ApplyResources(projectIdLabel, "projectIdLabel");
			projectIdLabel.Name = "projectIdLabel";
			// 
			// projectIdTextBox
			// 
			resources.ApplyResources(this.projectIdTextBox, "projectIdTextBox");
			this.projectIdTextBox.Name = "projectIdTextBox";
			this.projectIdTextBox.TextChanged += new System.EventHandler(this.projectIdTextBox_TextChanged);
			// 
			// accountKeyLabel
			// 
			resources.ApplyResources(accountKeyLabel, "accountKeyLabel");
			accountKeyLabel.Name = "accountKeyLabel";
			// 
			// accountKeyTextBox
			// 
			resources.ApplyResources(this.accountKeyTextBox, "accountKeyTextBox");
			this.accountKeyTextBox.Name = "accountKeyTextBox";
			this.accountKeyTextBox.UseSystemPasswordChar = true;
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
			resources.ApplyResources(this.errorProvider, "errorProvider");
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
	}
}
