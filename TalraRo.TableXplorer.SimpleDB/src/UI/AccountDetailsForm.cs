/*
 * Shows a fixed dialog for editing a SimpleDB account. Its controls are bound through a
 * BindingSource to the model of an AccountDetailsController built from the given account. OK
 * closes the dialog with DialogResult.OK, while Cancel just closes it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
	internal class AccountDetailsForm : DpiAwareForm
	{
		private IContainer components = null;
		private ErrorProvider errorProvider;
		private TextBox accKeyTextBox;
		private TextBox accNameTextBox;
		private Button okButton;
		private TextBox displayNameTextBox;
		private BindingSource bindingSource;
		private ComboBox groupNameComboBox;
		private CheckBox useHttpsCheckBox;
		private ComboBox regionComboBox;

		public AccountDetailsController Controller { get; private set; }

		public AccountDetailsForm(IStorageAccountInfo accountInfo)
		{
			InitializeComponent();

			this.Font = SystemFonts.DialogFont;

			Controller = new AccountDetailsController(accountInfo);
		}

		/// <summary>
		/// Runs after any change to the name, key or region. Names or keys made only of whitespace
		/// keep OK disabled.
		/// </summary>
		private void EnableOkButton()
		{
			okButton.Enabled =
				accNameTextBox.Text.Trim().Length > 0 &&
				accKeyTextBox.Text.Trim().Length > 0 &&
				regionComboBox.SelectedIndex >= 0;
		}

		/// <summary>
		/// The region list is filled before the model is attached, so the bound Region value can be
		/// matched against each region's Alias when binding starts.
		/// </summary>
		private void AccountDetailsForm_Load(object sender, EventArgs e)
		{
			this.Font = SystemFonts.DialogFont;

			regionComboBox.DataSource = SimpleDBRegion.AllRegions.OrderBy(x => x.Name).ToList();

			bindingSource.DataSource = Controller.Model;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void accNameTextBox_TextChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}

		private void accKeyTextBox_TextChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void regionComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Every binding uses OnPropertyChanged, so the model changes on each edit rather than on
		/// leaving the control. The region combo binds its SelectedValue, the region's Alias, and
		/// stores null in the model when nothing is selected.
		/// </summary>
		private void InitializeComponent()
		{
			Button cancelButton;
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AccountDetailsForm));
			this.useHttpsCheckBox = new CheckBox();
			this.bindingSource = new BindingSource();
			this.accNameTextBox = new TextBox();
			this.accKeyTextBox = new TextBox();
			this.groupNameComboBox = new ComboBox();
			this.displayNameTextBox = new TextBox();
			this.errorProvider = new ErrorProvider();
			this.okButton = new Button();
			this.regionComboBox = new ComboBox();
			cancelButton = new Button();
			Label groupNameLabel = new Label();
			Label displayNameLabel = new Label();
			GroupBox accGroupBox = new GroupBox();
			Label accNameLabel = new Label();
			Label accKeyLabel = new Label();
			Label regionLabel = new Label();
			accGroupBox.SuspendLayout();
			((ISupportInitialize)(this.bindingSource)).BeginInit();
			((ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new EventHandler(this.cancelButton_Click);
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
			accGroupBox.Controls.Add(this.useHttpsCheckBox);
			accGroupBox.Controls.Add(accNameLabel);
			accGroupBox.Controls.Add(this.accNameTextBox);
			accGroupBox.Controls.Add(accKeyLabel);
			accGroupBox.Controls.Add(this.accKeyTextBox);
			resources.ApplyResources(accGroupBox, "accGroupBox");
			accGroupBox.Name = "accGroupBox";
			accGroupBox.TabStop = false;
			// 
			// useHttpsCheckBox
			// 
			resources.ApplyResources(this.useHttpsCheckBox, "useHttpsCheckBox");
			this.useHttpsCheckBox.DataBindings.Add(new Binding("Checked", this.bindingSource, "UseHttps", true, DataSourceUpdateMode.OnPropertyChanged));
			this.useHttpsCheckBox.Name = "useHttpsCheckBox";
			this.useHttpsCheckBox.UseVisualStyleBackColor = true;
			// 
			// bindingSource
			// 
			this.bindingSource.DataSource = typeof(AccountDetailsModel);
			// 
			// accNameLabel
			// 
			resources.ApplyResources(accNameLabel, "accNameLabel");
			accNameLabel.Name = "accNameLabel";
			// 
			// accNameTextBox
			// 
			this.accNameTextBox.DataBindings.Add(new Binding("Text", this.bindingSource, "AccountName", true, DataSourceUpdateMode.OnPropertyChanged));
			resources.ApplyResources(this.accNameTextBox, "accNameTextBox");
			this.accNameTextBox.Name = "accNameTextBox";
			this.accNameTextBox.TextChanged += new EventHandler(this.accNameTextBox_TextChanged);
			// 
			// accKeyLabel
			// 
			resources.ApplyResources(accKeyLabel, "accKeyLabel");
			accKeyLabel.Name = "accKeyLabel";
			// 
			// accKeyTextBox
			// 
			this.accKeyTextBox.DataBindings.Add(new Binding("Text", this.bindingSource, "AccountKey", true, DataSourceUpdateMode.OnPropertyChanged));
			this.errorProvider.SetIconAlignment(this.accKeyTextBox, ((ErrorIconAlignment)(resources.GetObject("accKeyTextBox.IconAlignment"))));
			this.errorProvider.SetIconPadding(this.accKeyTextBox, ((int)(resources.GetObject("accKeyTextBox.IconPadding"))));
			resources.ApplyResources(this.accKeyTextBox, "accKeyTextBox");
			this.accKeyTextBox.Name = "accKeyTextBox";
			this.accKeyTextBox.TextChanged += new EventHandler(this.accKeyTextBox_TextChanged);
			// 
			// regionLabel
			// 
			resources.ApplyResources(regionLabel, "regionLabel");
			regionLabel.Name = "regionLabel";
			// 
			// groupNameComboBox
			// 
			this.groupNameComboBox.DataBindings.Add(new Binding("Text", this.bindingSource, "GroupName", true, DataSourceUpdateMode.OnPropertyChanged));
			resources.ApplyResources(this.groupNameComboBox, "groupNameComboBox");
			this.groupNameComboBox.Name = "groupNameComboBox";
			// 
			// displayNameTextBox
			// 
			this.displayNameTextBox.DataBindings.Add(new Binding("Text", this.bindingSource, "DisplayName", true, DataSourceUpdateMode.OnPropertyChanged));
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
			this.okButton.Click += new EventHandler(this.okButton_Click);
			// 
			// regionComboBox
			// 
			this.regionComboBox.DataBindings.Add(new Binding("SelectedValue", this.bindingSource, "Region", true, DataSourceUpdateMode.OnPropertyChanged) { DataSourceNullValue = null });
			this.regionComboBox.DisplayMember = "Name";
			this.regionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.regionComboBox, "regionComboBox");
			this.regionComboBox.Name = "regionComboBox";
			this.regionComboBox.ValueMember = "Alias";
			this.regionComboBox.SelectedIndexChanged += new EventHandler(this.regionComboBox_SelectedIndexChanged);
			// 
			// AccountDetailsForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = cancelButton;
			this.Controls.Add(this.regionComboBox);
			this.Controls.Add(regionLabel);
			this.Controls.Add(accGroupBox);
			this.Controls.Add(this.groupNameComboBox);
			this.Controls.Add(groupNameLabel);
			this.Controls.Add(this.displayNameTextBox);
			this.Controls.Add(displayNameLabel);
			this.Controls.Add(cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AccountDetailsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new EventHandler(this.AccountDetailsForm_Load);
			accGroupBox.ResumeLayout(false);
			accGroupBox.PerformLayout();
			((ISupportInitialize)(this.bindingSource)).EndInit();
			((ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
