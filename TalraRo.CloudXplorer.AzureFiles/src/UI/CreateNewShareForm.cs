/*
 * Dialog that collects a share name and a quota and passes them to its controller. OK is enabled
 * only while the trimmed name is non-blank. During creation the input is disabled under a wait
 * cursor. On success the dialog closes with DialogResult.OK; on failure it reports the error and
 * stays open.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal partial class CreateNewShareForm : Form
    {
        public CreateNewShareController Controller
        {
            get;
            private set;
        }

        public CreateNewShareForm(ICloudItem parent)
        {
            this.InitializeComponent();
            FormHelper.Init(this);

            this.Controller = new CreateNewShareController(parent);
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            this.okButton.Enabled = (this.textBox.Text.Trim().Length > 0);
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            this.textBox.Enabled = false;
            this.okButton.Enabled = false;

            // The designer limits the up-down control to 1 through 5120, with 5120 as the default.
            // The cast drops any fractional part, so the nullable is never null here; for example,
            // the default becomes 5120.
            int? quota = (int)this.quotaNumericUpDown.Value;

            this.Cursor = Cursors.WaitCursor;

            try
            {
                try
                {
                    await this.Controller.CreateAsync(this.textBox.Text.Trim(), quota);

                    // Skips DialogResult and Close when the form was disposed while creation was
                    // pending.
                    if (this.IsDisposed)
                    {
                        return;
                    }
                }
                finally
                {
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

        private void CreateNewShareForm_Load(object sender, EventArgs e)
        {
            // Preselects the first entry of the combo box, whose single item the designer loads
            // from resources.
            this.quotaComboBox.SelectedIndex = 0;
        }
    }
}
