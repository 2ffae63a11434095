using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
	internal partial class AccountDetailsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) { components.Dispose(); }

			base.Dispose(disposing);
		}

		// ReSharper disable RedundantNameQualifier
		// ReSharper disable ArrangeThisQualifier

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "cancelButton")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "components")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "accGroupBox")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "accKeyLabel")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "accNameLabel")]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountDetailsForm));
			this.readOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.accNameTextBox = new System.Windows.Forms.TextBox();
			this.accKeyTextBox = new System.Windows.Forms.TextBox();
			this.groupNameComboBox = new System.Windows.Forms.ComboBox();
			this.displayNameTextBox = new System.Windows.Forms.TextBox();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.okButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Label groupNameLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label displayNameLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.GroupBox accGroupBox = new System.Windows.Forms.GroupBox();
			System.Windows.Forms.Label accNameLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label accKeyLabel = new System.Windows.Forms.Label();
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
			accGroupBox.Controls.Add(accNameLabel);
			accGroupBox.Controls.Add(this.accNameTextBox);
			accGroupBox.Controls.Add(accKeyLabel);
			accGroupBox.Controls.Add(this.accKeyTextBox);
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
			// accNameLabel
			// 
			resources.ApplyResources(accNameLabel, "accNameLabel");
			accNameLabel.Name = "accNameLabel";
			// 
			// accNameTextBox
			// 
			this.errorProvider.SetIconPadding(this.accNameTextBox, ((int)(resources.GetObject("accNameTextBox.IconPadding"))));
			resources.ApplyResources(this.accNameTextBox, "accNameTextBox");
			this.accNameTextBox.Name = "accNameTextBox";
			this.accNameTextBox.TextChanged += new System.EventHandler(this.accNameTextBox_TextChanged);
			// 
			// accKeyLabel
			// 
			resources.ApplyResources(accKeyLabel, "accKeyLabel");
			accKeyLabel.Name = "accKeyLabel";
			// 
			// accKeyTextBox
			// 
			this.errorProvider.SetIconPadding(this.accKeyTextBox, ((int)(resources.GetObject("accKeyTextBox.IconPadding"))));
			resources.ApplyResources(this.accKeyTextBox, "accKeyTextBox");
			this.accKeyTextBox.Name = "accKeyTextBox";
			this.accKeyTextBox.TextChanged += new System.EventHandler(this.accKeyTextBox_TextChanged);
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

		#endregion
		private ErrorProvider errorProvider;
		private TextBox accKeyTextBox;
		private TextBox accNameTextBox;
		private Button okButton;
		private TextBox displayNameTextBox;
		private ComboBox groupNameComboBox;
		private CheckBox readOnlyCheckBox;
	}
}
