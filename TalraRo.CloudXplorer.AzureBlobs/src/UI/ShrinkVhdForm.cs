/*
 * Dialog for shrinking a VHD blob. The user enters a number and picks MB or GB. OK is enabled only
 * while that size plus the 512-byte footer is below the blob's current size. Pressing OK runs the
 * controller's shrink and closes with DialogResult.OK on success. Failures show a message box and
 * leave the dialog open, with a separate message for HTTP 412 errors.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal partial class ShrinkVhdForm : Form
    {
        public ShrinkVhdController Controller { get; private set; }

        public ShrinkVhdForm(ICloudItem item)
        {
            InitializeComponent();
            FormHelper.Init(this);

            Controller = new ShrinkVhdController(item);
        }

        /// <summary>
        /// Combo index 0 means MB and any other index means GB. For example, 20 with GB gives
        /// 21,474,836,480 bytes, and OK is enabled only if that plus 512 is below the item size. A
        /// null item size makes the comparison false, so OK stays disabled.
        /// </summary>
        private void EnableOkButton()
        {
            long newSize = (long)newSizeNumericUpDown.Value;

            int selectedIndex = newSizeComboBox.SelectedIndex;

            if (selectedIndex == 0)
            {
                newSize = newSize * 1024L * 1024L; //MB    
            }
            else
            {
                newSize = newSize * 1024L * 1024L * 1024L; //GB            
            }

            okButton.Enabled = (newSize + 512 < Controller.Model.Item.Size);
        }

        /// <summary>
        /// Setting the value and the selected index fires the change handlers, so the OK state is
        /// worked out here too. A 10 GiB + 512 byte blob starts at 10 GB, which is not smaller, so
        /// OK stays off until the user lowers the value.
        /// </summary>
        private void ShrinkVhdForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;

            nameTextBox.Text = model.Name;
            sizeTextBox.Text = model.Size;
            newSizeNumericUpDown.Value = model.NewSize;

            // Blobs under 1 GiB lose the GB entry, leaving MB as the only choice at index 0.
            if (Controller.Model.Item.Size < (1024 * 1024 * 1024))
            {
                newSizeComboBox.Items.RemoveAt(1);
                newSizeComboBox.SelectedIndex = 0;
            }
            else
            {
                newSizeComboBox.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// The inputs are disabled during the await so the size cannot change while the shrink
        /// runs. The IsDisposed checks cover a form that was closed while the task was still
        /// running.
        /// </summary>
        private async void okButton_Click(object sender, EventArgs e)
        {
            newSizeNumericUpDown.Enabled = newSizeComboBox.Enabled = false;
            okButton.Enabled = false;

            long newSize = (long)newSizeNumericUpDown.Value;

            int selectedIndex = newSizeComboBox.SelectedIndex;

            if (selectedIndex == 0)
            {
                newSize = newSize * 1024L * 1024L; //MB    
            }
            else
            {
                newSize = newSize * 1024L * 1024L * 1024L; //GB            
            }

            try
            {
                Cursor = Cursors.WaitCursor;

                try
                {
                    await Controller.ShrinkAsync(Controller.Model.Item, newSize);

                    if (IsDisposed) return;
                }
                finally
                {
                    if (!IsDisposed)
                    {
                        newSizeNumericUpDown.Enabled = newSizeComboBox.Enabled = true;
                        Cursor = Cursors.Default;
                    }
                }

            }
            catch (Exception ex)
            {
                if (IsDisposed) return;

                var storageEx = ex as StorageException;
                // A 412 status from storage gets its own message, which wraps the exception text.
                // Any other failure shows the plain exception message.
                if (storageEx != null && storageEx.RequestInformation != null && storageEx.RequestInformation.HttpStatusCode == 412)
                {
                    TaskDialogMessageBox.Show(this, String.Format(Error.VhdPreconditionFailed, ExceptionHelper.GetExceptionMessage(ex)), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            
            // This line is reached only when no exception was thrown.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void newSizeNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void newSizeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

    }
}
