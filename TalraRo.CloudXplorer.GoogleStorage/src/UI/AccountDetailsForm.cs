/*
 * Dialog that edits a Google Storage account's project id, key, read-only flag, display name and
 * group. On load it copies the controller's model into the fields. OK writes the trimmed values
 * back and closes with DialogResult.OK. The caller then reads Controller.Model. The OK button is
 * enabled only while the project id holds text other than whitespace.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	using TalraRo.CloudXplorer.Common;
	using TalraRo.CloudXplorer.Common.Storage;

	partial class AccountDetailsForm : Form
	{
		#region Public Properties

		public AccountDetailsController Controller { get; private set; }

		#endregion
		#region Constructors

		public AccountDetailsForm(IStorageAccountInfo accountInfo)
		{
			InitializeComponent();

			FormHelper.Init(this);

			Controller = new AccountDetailsController(accountInfo);
		}

		#endregion
		#region Private Members

		private void EnableOkButton()
		{
			// A project id of only spaces counts as empty.
			okButton.Enabled = projectIdTextBox.Text.Trim().Length > 0;
		}

		private void AccountDetailsForm_Load(object sender, EventArgs e)
		{
			var model = Controller.Model;

			projectIdTextBox.Text = model.ProjectId;
			accountKeyTextBox.Text = model.AccountKey;
			readOnlyCheckBox.Checked = model.IsReadOnly;
			displayNameTextBox.Text = model.DisplayName;
			groupNameComboBox.Text = model.GroupName;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			var model = Controller.Model;
			// Values are trimmed before they are stored. The form only fills the model, and
			// turning it into account info is left to the caller.
			model.ProjectId = projectIdTextBox.Text.Trim();
			model.AccountKey = accountKeyTextBox.Text.Trim();
			model.IsReadOnly = readOnlyCheckBox.Checked;
			model.DisplayName = displayNameTextBox.Text.Trim();
			model.GroupName = groupNameComboBox.Text.Trim();

			DialogResult = DialogResult.OK;
			Close();
		}

		private void projectIdTextBox_TextChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			// The designer sets DialogResult.Cancel on this button.
			Close();
		}
		#endregion
	}
}
