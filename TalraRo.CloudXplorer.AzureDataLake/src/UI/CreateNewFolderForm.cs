/*
 * Asks for a folder name and creates the folder through CreateNewFolderController while the dialog
 * stays responsive. The inputs are locked during creation. Success closes with DialogResult.OK. A
 * failure shows an error message and leaves the dialog open for another try.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Azure.DataLake.Helpers;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal partial class CreateNewFolderForm : Form
    {
        public CreateNewFolderController Controller { get; private set; }

        public CreateNewFolderForm(ICloudItem parent)
        {
            InitializeComponent();

            FormHelper.Init(this);

            Controller = new CreateNewFolderController(parent);
        }

        private void CreateNewFolderForm_Load(object sender, EventArgs e)
        {
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only names keep OK disabled.
            okButton.Enabled = textBox.Text.Trim().Length > 0;
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            textBox.Enabled = false;
            okButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                try
                {
                    // The name is trimmed, so " logs " creates "logs".
                    await Controller.CreateAsync(textBox.Text.Trim());

                    // The form may have been closed during the await, and touching a disposed form
                    // would fail, so nothing more is done.
                    if (IsDisposed)
                    {
                        return;
                    }
                }
                finally
                {
                    // Runs before the catch block, so the controls are usable again by the time
                    // the error message appears.
                    if (!IsDisposed)
                    {
                        textBox.Enabled = true;
                        okButton.Enabled = true;
                        this.Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (!IsDisposed)
                {
                    TaskDialogMessageBox.Show(
                        this,
                        ExceptionHelper.GetExceptionMessage(ex),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                // Returning skips the OK result and Close, which keeps the entered name for
                // correction.
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
