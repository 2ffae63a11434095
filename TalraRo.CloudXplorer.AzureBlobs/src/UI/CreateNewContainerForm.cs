/*
 * Asks for a container name and passes the trimmed text to the controller's CreateAsync. While the
 * call runs, input is disabled. It is enabled again only if the form still exists afterwards. A
 * failure shows an error box and leaves the dialog open so the name can be corrected. Success sets
 * DialogResult.OK and closes the dialog.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal partial class CreateNewContainerForm : Form
    {
        public CreateNewContainerController Controller { get; private set; }

        public CreateNewContainerForm(ICloudItem parent)
        {
            InitializeComponent();
            FormHelper.Init(this);

            this.Controller = new CreateNewContainerController(parent);
        }

        void CreateNewForm_Load(object sender, EventArgs e)
        {

        }

        void textBox_TextChanged(object sender, EventArgs e)
        {
            // A name made only of spaces, such as "  ", trims to length 0 and disables OK.
            okButton.Enabled = textBox.Text.Trim().Length > 0;
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            // Disable controls not to interrupt with saving.
            textBox.Enabled = false;
            okButton.Enabled = false;
            Cursor = Cursors.WaitCursor;

            try
            {
                try
                {
                    await Controller.CreateAsync(textBox.Text.Trim());
                    // If the form was closed during the await, this returns before DialogResult
                    // and Close run. The finally below then skips touching the disposed controls.
                    if (IsDisposed) return;
                }
                finally
                {
                    // Enable controls after saving only if they weren't disposed.
                    if (!IsDisposed)
                    {
                        textBox.Enabled = true;
                        okButton.Enabled = true;
                        Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                // The return keeps the dialog open after the error, with the controls already
                // re-enabled by the finally above.
                if (!this.IsDisposed) TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
