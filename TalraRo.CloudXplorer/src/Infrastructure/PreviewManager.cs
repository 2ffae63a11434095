using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Helpers;

namespace TalraRo.CloudXplorer.Infrastructure
{
    /// <summary>
    /// Shows the single selected list item in the preview pane: images as pictures, other files
    /// up to MaxPreviewSize as text.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class PreviewManager
    {
        public const int MaxPreviewSize = 1024 * 1024;

        private Panel container;
        private PictureBox pictureBox;
        private TextBox textBox;
        private int timestamp;

        public bool IsInitialized
        {
            get { return this.container != null; }
        }

        public bool Showing
        {
            get { return this.IsInitialized && this.container.FindForm().Visible; }
        }

        public void Initialize(Panel container)
        {
            this.container = container;
            this.pictureBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, Visible = false };
            this.textBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
            container.Controls.Add(this.pictureBox);
            container.Controls.Add(this.textBox);
            IoC.Resolve<ListManager>().SelectedItemsChanged += (sender, e) => this.Update();
        }

        public void ShowUI()
        {
            var form = this.container.FindForm();
            var owner = ApplicationHelper.MainForm;
            if (form.Owner == null && owner != null)
            {
                form.Owner = owner;
                form.Location = new Point(owner.Right - form.Width - 20, owner.Top + 120);
            }

            form.Show();
            this.Update();
        }

        public void HideUI()
        {
            this.container.FindForm().Hide();
        }

        private async void Update()
        {
            if (!this.Showing)
            {
                return;
            }

            int stamp = ++this.timestamp;
            var items = IoC.Resolve<ListManager>().SelectedItems;
            var item = items.Length == 1 ? items[0] as ICloudBlobItem : null;
            this.pictureBox.Image = null;
            this.pictureBox.Visible = false;
            this.textBox.Text = item == null ? string.Empty : item.Name;
            if (item == null || item.Size > MaxPreviewSize)
            {
                return;
            }

            try
            {
                var stream = new MemoryStream();
                await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).DownloadBlobAsync(item, stream, null);
                if (stamp != this.timestamp)
                {
                    return;
                }

                stream.Position = 0;
                if (ImageHelper.IsImage(item))
                {
                    this.pictureBox.Image = Image.FromStream(stream);
                    this.pictureBox.Visible = true;
                    this.pictureBox.BringToFront();
                }
                else
                {
                    var bytes = stream.ToArray();
                    // Content with NUL bytes is binary and is not shown as text.
                    this.textBox.Text = bytes.Contains((byte)0) ? item.Name : Encoding.UTF8.GetString(bytes).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                this.textBox.Text = ex.Message;
            }
        }
    }
}
