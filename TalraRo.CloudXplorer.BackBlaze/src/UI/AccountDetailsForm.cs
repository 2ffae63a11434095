/*
 * Dialog for entering a BackBlaze account. On load it copies the controller's model into the
 * controls. OK writes the trimmed values back into that same model and closes with
 * DialogResult.OK, and the caller then reads the model.
 */
using System;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
	internal partial class AccountDetailsForm : Form
	{
		public AccountDetailsController Controller { get; private set; }

		public AccountDetailsForm(IStorageAccountInfo accountInfo)
		{
			InitializeComponent();
			FormHelper.Init(this);
			Controller = new AccountDetailsController(accountInfo);
		}

		/// <summary>
		/// OK is allowed only when both name and key are non-blank after trimming. Whitespace alone
		/// does not count.
		/// </summary>
		private void EnableOkButton()
		{
			okButton.Enabled = accNameTextBox.Text.Trim().Length > 0 && accKeyTextBox.Text.Trim().Length > 0;
		}

		/// <summary>
		/// Assigning the text boxes fires their TextChanged handlers, so the OK button's state is
		/// set here too.
		/// </summary>
		private void AccountDetailsForm_Load(object sender, EventArgs e)
		{
			var model = Controller.Model;
			accNameTextBox.Text = model.AccountName;
			accKeyTextBox.Text = model.AccountKey;
			readOnlyCheckBox.Checked = model.IsReadOnly;
			displayNameTextBox.Text = model.DisplayName;
			groupNameComboBox.Text = model.GroupName;
		}

		/// <summary>
		/// Values are trimmed before storing, so " key " becomes "key".
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			var model = Controller.Model;
			model.AccountName = accNameTextBox.Text.Trim();
			model.AccountKey = accKeyTextBox.Text.Trim();
			model.IsReadOnly = readOnlyCheckBox.Checked;
			model.DisplayName = displayNameTextBox.Text.Trim();
			model.GroupName = groupNameComboBox.Text.Trim();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void accNameTextBox_TextChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}

		private void accKeyTextBox_TextChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}

		private void projectIdTextBox_TextChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
