using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    /// <summary>
    /// Asks for a folder name and creates the folder (its placeholder object) in a bucket or folder.
    /// </summary>
    internal class CreateNewFolderForm : Form
    {
        private readonly ICloudItem parent;
        private readonly TextBox nameTextBox = new TextBox { Name = "nameTextBox", Dock = DockStyle.Top };
        private readonly Button okButton = new Button { Name = "okButton", Text = "OK", Enabled = false };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public CreateNewFolderForm(ICloudItem parent)
        {
            if (parent == null) throw new ArgumentNullException("parent");
            this.parent = parent;

            Text = Menus.NewFolder;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 100);
            Padding = new Padding(10);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
            Controls.Add(nameTextBox);
            Controls.Add(new Label { Text = Menus.NewFolder + ":", Dock = DockStyle.Top, AutoSize = true });
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            nameTextBox.TextChanged += (s, e) => okButton.Enabled = nameTextBox.Text.Trim().Trim('/').Length > 0;
            okButton.Click += okButton_Click;
            cancelButton.Click += (s, e) => Close();
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            okButton.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                var folder = parent.GetTargetFolder(nameTextBox.Text.Trim().Trim('/'));
                await folder.CreateAsync();
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));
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
