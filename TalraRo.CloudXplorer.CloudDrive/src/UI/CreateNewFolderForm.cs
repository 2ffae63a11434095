/*
 * A dialog that takes a folder name and passes it, trimmed, to a controller built for the given
 * parent item. While text is typed, OK stays enabled only while the name has non-blank characters.
 * A click disables input and awaits creation. On failure it shows an error and stays open; on
 * success it closes with an OK result.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.CloudDrive.Helpers;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.CloudDrive.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal partial class CreateNewFolderForm : Form
    {
        public CreateNewFolderController Controller { get; private set; }

        public CreateNewFolderForm(ICloudItem parent)
        {
            InitializeComponent();
            FormHelper.Init(this);

            this.Controller = new CreateNewFolderController(parent);
        }

        private void CreateNewFolderForm_Load(object sender, EventArgs e)
        {
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Trimming makes a name of only spaces, such as "   ", have length 0, so OK is
            // disabled.
            this.okButton.Enabled = textBox.Text.Trim().Length > 0;
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            this.textBox.Enabled = false;
            this.okButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            string errorMessage = null;
            try
            {
                // The same trimmed text checked in textBox_TextChanged is what gets created.
                await Controller.CreateAsync(textBox.Text.Trim());
            }
            catch (CloudDriveStorageException cex)
            {
                // A 409 conflict status becomes the folder-already-exists message, and any other
                // storage error uses the helper's text. Exceptions of other types are not caught
                // here.
                errorMessage = cex.HttpErrorCode == 409 ? 
                    Error.FolderAlreadyExists : ExceptionHelper.GetExceptionMessage(cex);
            }
            finally
            {
                // The async void handler can resume after the form is closed and disposed, so each
                // UI step after the await first checks IsDisposed.
                if (!this.IsDisposed)
                {
                    this.textBox.Enabled = true;
                    this.okButton.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                if (!this.IsDisposed)
                {
                    TaskDialogMessageBox.Show(this, errorMessage, 
                        Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Returning here keeps the dialog open with input re-enabled, so the user can edit
                // the name and retry.
                return;
            }

            if (this.IsDisposed) return;

            // Setting DialogResult before Close is what reports success to a caller of ShowDialog.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

    }
}
