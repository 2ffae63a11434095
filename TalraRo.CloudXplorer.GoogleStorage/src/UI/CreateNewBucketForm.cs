/*
 * Dialog that collects a bucket name, region and storage class and passes them to
 * CreateNewBucketController. OK is enabled only with a non-blank name and a selected region. While
 * creation runs, the inputs are disabled and a wait cursor is shown. Errors are reported in a
 * message box with the dialog kept open, and success closes it with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
    using TalraRo.CloudXplorer.GoogleStorage.Properties;
    using Helpers;

    internal partial class CreateNewBucketForm : Form
    {
        public CreateNewBucketController Controller { get; private set; }

        public CreateNewBucketForm(ICloudItem parent)
        {
            this.InitializeComponent();

            FormHelper.Init(this);

            this.Controller = new CreateNewBucketController(parent);
        }

        private void EnableOkButton()
        {
            // Uses the trimmed length, so a name made only of spaces keeps OK disabled.
            this.okButton.Enabled = 
                this.textBox.Text.Trim().Length > 0 &&
                this.regionComboBox.SelectedIndex >= 0;
        }

        private void CreateNewBucketForm_Load(object sender, EventArgs e)
        {
            // Preselecting the first entries fires regionComboBox_SelectedIndexChanged, so OK then
            // depends only on the name.
            this.regionComboBox.SelectedIndex = 0;
            this.storageClassComboBox.SelectedIndex = 0;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOkButton();
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            this.textBox.Enabled = false;
            this.okButton.Enabled = false;
            this.regionComboBox.Enabled = false;
            this.storageClassComboBox.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                try
                {
                    // Combo indexes map to enum values offset by one: the first entry (index 0)
                    // becomes value 1, so item order must follow the enum order.
                    await this.Controller.CreateAsync(
                        this.textBox.Text.Trim(),
                        (GsRegion)this.regionComboBox.SelectedIndex + 1,
                        (GsStorageClass)this.storageClassComboBox.SelectedIndex + 1);

                    // The form may have been closed while awaiting. In that case it neither closes
                    // again nor sets DialogResult.
                    if (this.IsDisposed)
                    {
                        return;
                    }
                }
                finally
                {
                    // Runs on success and failure alike, restoring the inputs unless the form is
                    // already disposed.
                    if (!this.IsDisposed)
                    {
                        this.textBox.Enabled = true;
                        this.okButton.Enabled = true;
                        this.regionComboBox.Enabled = true;
                        this.storageClassComboBox.Enabled = true;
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

                // Returning here keeps the dialog open for another attempt.
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void regionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableOkButton();
        }
    }
}
