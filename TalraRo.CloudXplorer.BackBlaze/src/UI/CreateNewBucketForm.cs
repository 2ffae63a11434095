/*
 * Dialog that asks for a bucket name and access level. OK hands both to the controller's
 * asynchronous create, and the dialog closes only when that succeeds.
 */
using System;
using System.Windows.Forms;

using TalraRo.CloudXplorer.BackBlaze.Helpers;
using TalraRo.CloudXplorer.BackBlaze.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
	internal partial class CreateNewBucketForm : Form
	{
		public CreateNewBucketController Controller { get; private set; }

		public CreateNewBucketForm(ICloudItem parent)
		{
			InitializeComponent();
			FormHelper.Init(this);
			Controller = new CreateNewBucketController(parent);
		}

		private void EnableOkButton()
		{
			okButton.Enabled = textBox.Text.Trim().Length > 0 && accessComboBox.SelectedIndex >= 0;
		}

		/// <summary>
		/// Selecting index 0 here also raises SelectedIndexChanged, which updates the OK button.
		/// </summary>
		private void CreateNewBucketForm_Load(object sender, EventArgs e)
		{
			accessComboBox.SelectedIndex = 0;
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}

		private async void okButton_Click(object sender, EventArgs e)
		{
			// The inputs and OK are disabled while the request runs, so a second create cannot
			// start.
			textBox.Enabled = false;
			okButton.Enabled = false;
			accessComboBox.Enabled = false;
			Cursor = Cursors.WaitCursor;

			try
			{
				try
				{
					// Index 0 maps to false and any later index to true for the public flag.
					await Controller.CreateAsync(textBox.Text.Trim(), accessComboBox.SelectedIndex > 0);
					// The form may have been closed during the await. In that case nothing more is
					// done and the result is not set.
					if (IsDisposed) return;
				}
				finally
				{
					// This runs on success and failure alike, and it restores the controls only if
					// the form still exists.
					if (!IsDisposed)
					{
						textBox.Enabled = true;
						okButton.Enabled = true;
						accessComboBox.Enabled = true;
						Cursor = Cursors.Default;
					}
				}
			}
			catch (Exception ex)
			{
				// A failure shows an error and keeps the dialog open, so the user can retry.
				if (!IsDisposed) TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void regionComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}
	}
}
