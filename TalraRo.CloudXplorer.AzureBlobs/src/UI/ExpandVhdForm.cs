using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    /// <summary>
    /// Grows a fixed VHD page blob to a new data size (MB or GB) and moves its footer.
    /// </summary>
    internal class ExpandVhdForm : Form
    {
        private readonly TextBox nameTextBox = new TextBox { ReadOnly = true, BorderStyle = BorderStyle.None, Location = new Point(110, 15), Width = 260 };
        private readonly TextBox sizeTextBox = new TextBox { ReadOnly = true, BorderStyle = BorderStyle.None, Location = new Point(110, 40), Width = 260 };
        private readonly NumericUpDown newSizeNumericUpDown = new NumericUpDown { Location = new Point(110, 65), Width = 100, Minimum = 1, Maximum = 1048576 };
        private readonly ComboBox newSizeComboBox = new ComboBox { Location = new Point(220, 65), Width = 70, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button okButton = new Button { Text = "OK", Location = new Point(214, 105), Enabled = false };
        private readonly Button cancelButton = new Button { Text = "Cancel", Location = new Point(295, 105), DialogResult = DialogResult.Cancel };

        public ExpandVhdController Controller { get; private set; }

        public ExpandVhdForm(ICloudItem item)
        {
            Text = Menus.ExpandVhd.Replace("&", string.Empty);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowIcon = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(385, 140);
            newSizeComboBox.Items.AddRange(new object[] { Resources.MB, Resources.GB });
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Name:", Location = new Point(12, 15), AutoSize = true }, nameTextBox,
                new Label { Text = "Size:", Location = new Point(12, 40), AutoSize = true }, sizeTextBox,
                new Label { Text = "New size:", Location = new Point(12, 68), AutoSize = true }, newSizeNumericUpDown, newSizeComboBox,
                okButton, cancelButton
            });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            FormHelper.Init(this);

            Controller = new ExpandVhdController(item);

            nameTextBox.Text = Controller.Model.Name;
            sizeTextBox.Text = Controller.Model.Size;
            newSizeComboBox.SelectedIndex = 1;
            newSizeNumericUpDown.Value = Math.Max(1, Math.Min(newSizeNumericUpDown.Maximum, Controller.Model.NewSize));
            newSizeNumericUpDown.ValueChanged += (s, e) => EnableOkButton();
            newSizeComboBox.SelectedIndexChanged += (s, e) => EnableOkButton();
            okButton.Click += okButton_Click;
            EnableOkButton();
        }

        private long GetNewSize()
        {
            long newSize = (long)newSizeNumericUpDown.Value * 1024L * 1024L;
            return newSizeComboBox.SelectedIndex == 0 ? newSize : newSize * 1024L;
        }

        /// <summary>
        /// OK is enabled only when the new data size plus the footer is larger than the blob.
        /// </summary>
        private void EnableOkButton()
        {
            okButton.Enabled = GetNewSize() + 512 > Controller.Model.Item.Size;
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            newSizeNumericUpDown.Enabled = newSizeComboBox.Enabled = okButton.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                await Controller.ExpandAsync(Controller.Model.Item, GetNewSize());
            }
            catch (Exception ex)
            {
                if (IsDisposed) return;

                Cursor = Cursors.Default;
                newSizeNumericUpDown.Enabled = newSizeComboBox.Enabled = true;
                var storageEx = ex as StorageException;
                var message = storageEx != null && storageEx.RequestInformation != null && storageEx.RequestInformation.HttpStatusCode == 412
                    ? String.Format(Error.VhdPreconditionFailed, ExceptionHelper.GetExceptionMessage(ex))
                    : ExceptionHelper.GetExceptionMessage(ex);
                TaskDialogMessageBox.Show(this, message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (IsDisposed) return;

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
