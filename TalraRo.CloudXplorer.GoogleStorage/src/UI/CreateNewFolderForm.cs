/*
 * Dialog that asks for a folder name and creates the folder through CreateNewFolderController
 * under the given parent. It follows the same flow as the bucket dialog: OK needs a non-blank
 * trimmed name and inputs are disabled during creation. Errors show a message box and keep the
 * dialog open, and success closes it with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleStorage.Properties;
    using Helpers;

    internal partial class CreateNewFolderForm : Form
    {
        public CreateNewFolderController Controller { get; private set; }

        public CreateNewFolderForm(ICloudItem parent)
        {
            this.InitializeComponent();

            FormHelper.Init(this);

            this.Controller = new CreateNewFolderController(parent);
        }

        private void CreateNewFolderForm_Load(object sender, EventArgs e)
        {
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Names made only of whitespace leave OK disabled.
            this.okButton.Enabled = this.textBox.Text.Trim().Length > 0;
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            this.textBox.Enabled = false;
            this.okButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                try
                {
                    await this.Controller.CreateAsync(this.textBox.Text.Trim());

                    // The dialog can be closed during the await, and a disposed form is left
                    // alone.
                    if (this.IsDisposed)
                    {
                        return;
                    }
                }
                finally
                {
                    // Restores the inputs after both success and failure, unless the form is
                    // disposed.
                    if (!this.IsDisposed)
                    {
                        this.textBox.Enabled = true;
                        this.okButton.Enabled = true;
                        this.Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (!this.IsDisposed)
                {
                    TaskDialogMessageBox.Show(
                        this,
                        ExceptionHelper.GetExceptionMessage(ex),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                // Leaves the dialog open after an error so another name can be tried.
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
