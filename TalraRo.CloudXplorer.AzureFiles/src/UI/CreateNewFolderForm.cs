/*
 * Dialog that asks for a folder name and passes the trimmed name to its controller. OK is enabled
 * only while the name has non-blank text. While creation runs, the text box and OK button are
 * disabled and a wait cursor is shown. On success the dialog closes with DialogResult.OK; on
 * failure it shows the error and stays open for another try.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal partial class CreateNewFolderForm : Form
    {
        public CreateNewFolderController Controller
        {
            get;
            private set;
        }

        public CreateNewFolderForm(ICloudItem parent)
        {
            this.InitializeComponent();
            FormHelper.Init(this);

            this.Controller = new CreateNewFolderController(parent);
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only text counts as empty, so a name such as "   " keeps OK disabled.
            this.okButton.Enabled = (this.textBox.Text.Trim().Length > 0);
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            this.textBox.Enabled = false;
            this.okButton.Enabled = false;

            try
            {
                this.Cursor = Cursors.WaitCursor;

                try
                {
                    await this.Controller.CreateAsync(this.textBox.Text.Trim());

                    // The form may have been closed while the await was pending; returning here
                    // skips setting DialogResult and calling Close on a disposed form.
                    if (this.IsDisposed)
                    {
                        return;
                    }
                }
                finally
                {
                    // Runs on success and failure alike, and restores the controls only if the
                    // form still exists.
                    if (!this.IsDisposed)
                    {
                        this.textBox.Enabled = true;
                        this.okButton.Enabled = true;
                        this.Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception x)
            {
                if (!this.IsDisposed)
                {
                    var message = ExceptionHelper.GetExceptionMessage(x);

                    TaskDialogMessageBox.Show(
                            this,
                            message,
                            Resources.CloudXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                }

                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
