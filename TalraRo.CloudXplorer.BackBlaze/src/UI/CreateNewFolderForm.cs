using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.BackBlaze.Helpers;
using TalraRo.CloudXplorer.BackBlaze.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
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
            okButton.Enabled = false;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // A folder name is one path segment: blank names and slashes are refused.
            okButton.Enabled = textBox.Text.Trim().Length > 0 && textBox.Text.IndexOf('/') < 0;
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            textBox.Enabled = false;
            okButton.Enabled = false;
            Cursor = Cursors.WaitCursor;

            string errorMessage = null;
            try
            {
                await Controller.CreateAsync(textBox.Text.Trim());
            }
            catch (Exception ex)
            {
                errorMessage = ex is InvalidOperationException ? Error.FolderAlreadyExists : ExceptionHelper.GetExceptionMessage(ex);
            }
            finally
            {
                if (!IsDisposed)
                {
                    textBox.Enabled = true;
                    okButton.Enabled = true;
                    Cursor = Cursors.Default;
                }
            }

            if (IsDisposed) return;

            if (!string.IsNullOrEmpty(errorMessage))
            {
                TaskDialogMessageBox.Show(this, errorMessage, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
