/*
 * A dialog that collects a location, a login and a password and asks its controller to create a
 * server with them. OK is enabled only while all three are filled. Clicking OK disables it, shows
 * a busy cursor and passes a callback to the controller. On success the callback closes the dialog
 * with OK; on error it shows the message and enables OK again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class AddSqlServerForm : Form
    {
        public AddSqlServerController Controller { get; private set; }

        public AddSqlServerForm(ISubscriptionProperties subscription)
        {
            this.InitializeComponent();
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;

            this.Controller = new AddSqlServerController(subscription);
        }

        private void CreateSqlServer_Load(object sender, EventArgs e)
        {
        }

        private void EnableOKButton()
        {
            // The non-short-circuit & evaluates all three tests, and text made only of white space
            // counts as empty.
            okButton.Enabled = loginTextBox.Text.Trim().Length > 0 &
                passwordTextBox.Text.Trim().Length > 0 &
                locationComboBox.SelectedIndex >= 0;
        }

        private void loginTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOKButton();
        }

        private void locationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableOKButton();
        }

        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOKButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // OK stays disabled while the request runs, so a second click can't send it again.
            okButton.Enabled = false;
            this.Cursor = Cursors.AppStarting;
            Controller.CreateSqlServer((string)locationComboBox.Items[locationComboBox.SelectedIndex], loginTextBox.Text.Trim(), passwordTextBox.Text.Trim(), delegate(Exception exc)
            {
                // The callback can arrive after the dialog is gone, so it stops before touching
                // any control.
                if (this.IsDisposed)
                {
                    return;
                }
                this.Cursor = Cursors.Default;
                if (exc == null)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    this.EnableOKButton();
                    // Shows the inner exception's message if there is one, but an AzureException
                    // that carries extended error information shows that message instead.
                    string message = (exc.InnerException ?? exc).Message;
                    if (exc is AzureException && ((AzureException)exc).ExtendedErrorInformation != null)
                    {
                        message = ((AzureException)exc).ExtendedErrorInformation.ErrorMessage;
                    }
                    VsMessageBox.Show(message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }
    }
}
