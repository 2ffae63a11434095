using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    /// <summary>
    /// Asks for the name and region of a new bucket of the account and creates it.
    /// </summary>
    internal class CreateNewBucketForm : Form
    {
        private static readonly string[] Regions =
        {
            "", "us-east-2", "us-west-1", "us-west-2", "ca-central-1", "eu-west-1", "eu-west-2", "eu-west-3",
            "eu-central-1", "eu-north-1", "ap-south-1", "ap-northeast-1", "ap-northeast-2", "ap-southeast-1",
            "ap-southeast-2", "sa-east-1"
        };

        private readonly ICloudItem parent;
        private readonly TextBox nameTextBox = new TextBox { Name = "nameTextBox", Dock = DockStyle.Top };
        private readonly ComboBox regionComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.None, Enabled = false };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public CreateNewBucketForm(ICloudItem parent)
        {
            if (parent == null) throw new ArgumentNullException("parent");
            this.parent = parent;

            Text = Menus.NewBucket;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 150);
            Padding = new Padding(10);

            foreach (var region in Regions)
            {
                regionComboBox.Items.Add(region.Length == 0 ? "US Standard (us-east-1)" : region);
            }
            regionComboBox.SelectedIndex = 0;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
            Controls.Add(regionComboBox);
            Controls.Add(new Label { Text = "Region:", Dock = DockStyle.Top, AutoSize = true });
            Controls.Add(nameTextBox);
            Controls.Add(new Label { Text = Resources.Bucket + ":", Dock = DockStyle.Top, AutoSize = true });
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            nameTextBox.TextChanged += (s, e) => okButton.Enabled = nameTextBox.Text.Trim().Length >= 3;
            okButton.Click += okButton_Click;
            cancelButton.Click += (s, e) => Close();
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            okButton.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                var region = new S3Region(Regions[regionComboBox.SelectedIndex]);
                var bucket = await new S3Storage(parent.StorageAccount).CreateBucketAsync(nameTextBox.Text.Trim(), region);
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BucketItem(bucket));
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                if (!IsDisposed)
                {
                    TaskDialogMessageBox.Show(this, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    okButton.Enabled = true;
                }
            }
            finally
            {
                if (!IsDisposed)
                {
                    Cursor = Cursors.Default;
                }
            }
        }
    }
}
