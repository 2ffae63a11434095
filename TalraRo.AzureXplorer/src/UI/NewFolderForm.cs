/*
 * Dialog that asks for a folder name and passes the trimmed text to the controller's asynchronous
 * CreateDirectory. It closes with OK only when the callback brings no exception and a non-null
 * result. Otherwise it re-enables input and shows the error.
 */
namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.Windows.Forms;
    using VSXtra.Shell;

    internal partial class NewFolderForm : Form
    {
        private NewFolderController _controller;

        public NewFolderForm(NewFolderController controller)
        {
            this.InitializeComponent();
            this._controller = controller;
            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        private void EnableOkButton()
        {
            // A name made only of whitespace counts as empty and keeps OK disabled.
            this.okButton.Enabled = this.textBox.Text.Trim().Length > 0;
        }

        #region Events

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this.textBox.Enabled = false;
            this.okButton.Enabled = false;
            this.Cursor = Cursors.AppStarting;
            this._controller.CreateDirectory(this.textBox.Text.Trim(), (exc, result) =>
                {
                    // The callback may arrive after the dialog has been closed and disposed.
                    if (this.IsDisposed)
                        return;

                    this.Cursor = Cursors.Default;
                    if (exc == null && result != null)
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        this.textBox.Enabled = true;
                        this.EnableOkButton();
                        // A null result without an exception shows the generic CannotCreateFolder
                        // message.
                        VsMessageBox.Show(exc == null ? Resources.CannotCreateFolder : exc.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                });
        }

        #endregion
    }
}
