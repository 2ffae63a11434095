using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.AzureBlobs.Vhd;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    /// <summary>
    /// Creates an empty fixed VHD as a page blob in a container or folder: the data area of the
    /// chosen size, then the 512-byte footer.
    /// </summary>
    internal class CreateVhdForm : Form
    {
        private readonly TextBox nameTextBox = new TextBox { Location = new Point(110, 15), Width = 260, Text = "disk.vhd" };
        private readonly NumericUpDown sizeNumericUpDown = new NumericUpDown { Location = new Point(110, 45), Width = 100, Minimum = 1, Maximum = 1048576, Value = 1 };
        private readonly ComboBox sizeComboBox = new ComboBox { Location = new Point(220, 45), Width = 70, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button okButton = new Button { Text = "OK", Location = new Point(214, 85) };
        private readonly Button cancelButton = new Button { Text = "Cancel", Location = new Point(295, 85), DialogResult = DialogResult.Cancel };
        private readonly ICloudItem m_parent;

        public CreateVhdForm(ICloudItem parent)
        {
            m_parent = parent;
            Text = Menus.CreateVhd.Replace("&", string.Empty);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowIcon = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(385, 120);
            sizeComboBox.Items.AddRange(new object[] { Resources.MB, Resources.GB });
            sizeComboBox.SelectedIndex = 1;
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Name:", Location = new Point(12, 18), AutoSize = true }, nameTextBox,
                new Label { Text = "Size:", Location = new Point(12, 48), AutoSize = true }, sizeNumericUpDown, sizeComboBox,
                okButton, cancelButton
            });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            FormHelper.Init(this);
            nameTextBox.TextChanged += (s, e) => okButton.Enabled = nameTextBox.Text.Trim().Length > 0;
            okButton.Click += okButton_Click;
        }

        /// <summary>
        /// The page blob is size + 512 bytes; the fixed-disk footer fills its last page.
        /// </summary>
        public static Task CreateAsync(ICloudItem parent, string name, long size)
        {
            return Task.Run(async () =>
            {
                var blob = (PageBlob)(parent is ContainerItem
                    ? ((ContainerItem)parent).Container.GetPageBlobReference(name)
                    : ((FolderItem)parent).Folder.GetPageBlobReference(name));

                await blob.CreateAsync(size + 512L, true);
                await blob.PutPageAsync(size / 512L, new VhdFooter(size, DiskType.Fixed).ToByteArray());

                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BlobItem(blob));
            });
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            var name = nameTextBox.Text.Trim();
            if (!name.EndsWith(".vhd", StringComparison.OrdinalIgnoreCase))
            {
                name += ".vhd";
            }

            long size = (long)sizeNumericUpDown.Value * 1024L * 1024L;
            if (sizeComboBox.SelectedIndex == 1)
            {
                size *= 1024L;
            }

            okButton.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                await CreateAsync(m_parent, name, size);
            }
            catch (Exception ex)
            {
                if (IsDisposed) return;

                Cursor = Cursors.Default;
                okButton.Enabled = true;
                TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (IsDisposed) return;

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
