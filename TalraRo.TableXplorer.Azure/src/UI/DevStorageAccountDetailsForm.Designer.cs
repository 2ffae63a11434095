namespace TalraRo.TableXplorer.Azure.UI {
	partial class DevStorageAccountDetailsForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Button cancelButton;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DevStorageAccountDetailsForm));
			System.Windows.Forms.GroupBox generalGroupBox;
			System.Windows.Forms.Label accKeyLabel;
			System.Windows.Forms.Label nameLabel;
			this.accKeyTextBox = new System.Windows.Forms.TextBox();
			this.accNameTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.useSecondaryEndpointCheckBox = new System.Windows.Forms.CheckBox();
			cancelButton = new System.Windows.Forms.Button();
			generalGroupBox = new System.Windows.Forms.GroupBox();
			accKeyLabel = new System.Windows.Forms.Label();
			nameLabel = new System.Windows.Forms.Label();
			generalGroupBox.SuspendLayout();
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
			// generalGroupBox
			// 
			generalGroupBox.Controls.Add(this.useSecondaryEndpointCheckBox);
			generalGroupBox.Controls.Add(this.accKeyTextBox);
			generalGroupBox.Controls.Add(accKeyLabel);
			generalGroupBox.Controls.Add(this.accNameTextBox);
			generalGroupBox.Controls.Add(nameLabel);
			resources.ApplyResources(generalGroupBox, "generalGroupBox");
			generalGroupBox.Name = "generalGroupBox";
			generalGroupBox.TabStop = false;
			// 
			// accKeyTextBox
			// 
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
			resources.ApplyResources(this.accNameTextBox, "accNameTextBox");
			this.accNameTextBox.Name = "accNameTextBox";
			this.accNameTextBox.TextChanged += new System.EventHandler(this.accNameTextBox_TextChanged);
			// 
			// nameLabel
			// 
			resources.ApplyResources(nameLabel, "nameLabel");
			nameLabel.Name = "nameLabel";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// useSecondaryEndpointCheckBox
			// 
			resources.ApplyResources(this.useSecondaryEndpointCheckBox, "useSecondaryEndpointCheckBox");
			this.useSecondaryEndpointCheckBox.Name = "useSecondaryEndpointCheckBox";
			this.useSecondaryEndpointCheckBox.UseVisualStyleBackColor = true;
			// 
			// DevStorageAccountDetailsForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = cancelButton;
			this.Controls.Add(cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(generalGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DevStorageAccountDetailsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.AzureDevAccountDetailsForm_Load);
			generalGroupBox.ResumeLayout(false);
			generalGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.TextBox accKeyTextBox;
		private System.Windows.Forms.TextBox accNameTextBox;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.CheckBox useSecondaryEndpointCheckBox;
	}
}
