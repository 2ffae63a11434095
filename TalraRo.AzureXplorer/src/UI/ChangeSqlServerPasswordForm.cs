/*
 * Dialog that collects a new administrator password and passes the trimmed text to the controller
 * for an asynchronous reset. OK is enabled only while the trimmed text is non-empty. A click
 * disables OK until the reset completes. The dialog then closes with DialogResult.OK on success,
 * or shows the error and re-enables OK so the user can retry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
	internal partial class ChangeSqlServerPasswordForm : Form
	{
		public ChangeSqlServerPasswordForm(SqlAzureServer server)
		{
			InitializeComponent();

			// Falls back to the system icon title font when the shell returns no font.
			this.Font = VSXtra.Shell.VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;

			Controller = new ChangeSqlServerPasswordController(server);
		}

		public ChangeSqlServerPasswordController Controller { get; private set; }

		private void EnableOKButton()
		{
			okButton.Enabled = passwordTextBox.Text.Trim().Length > 0;
		}

		private void passwordTextBox_TextChanged(object sender, EventArgs e)
		{
			EnableOKButton();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			okButton.Enabled = false;
			this.Cursor = Cursors.AppStarting;
			
			Controller.ResetPassword(passwordTextBox.Text.Trim(), (exc) =>
			{
				// The completion callback can arrive after the user has closed the dialog, so a
				// disposed form is left untouched.
				if (this.IsDisposed)
				{
					return;
				}

				this.Cursor = Cursors.Default;

				if (exc == null)
				{
					this.DialogResult = DialogResult.OK;
					return;
				}

				// No, it did not work
				EnableOKButton();

				// The inner exception's message is preferred, but an AzureException carrying
				// extended error information overrides both.
				string message = (exc.InnerException ?? exc).Message;
				if (exc is AzureException && ((AzureException)exc).ExtendedErrorInformation != null)
				{
					message = ((AzureException)exc).ExtendedErrorInformation.ErrorMessage;
				}

				VSXtra.Shell.VsMessageBox.Show(message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			});
		}
	}
}
