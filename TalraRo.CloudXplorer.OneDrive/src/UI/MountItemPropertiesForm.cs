/*
 * Shows a read-only properties dialog for one or more mounted cloud items. The form builds a
 * controller from the items and, on Load, copies the display strings of the controller's model
 * into its text boxes. For a single item the model reads the shell's type name and icon; for
 * several items it shows counts. Sizes start as a calculating placeholder, and once the form is
 * shown the controller's CalcLength runs asynchronously, with a callback that refreshes the two
 * size boxes. Closing disposes the bitmap made from the icon, and disposing the form disposes the
 * model, which releases the icon.
 */
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Security.Permissions;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Mount;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    internal partial class MountItemPropertiesForm : Form
    {
        public MountItemPropertiesController Controller { get; private set; }

        public MountItemPropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();
            FormHelper.Init(this);

            // Created after InitializeComponent and before Load fires, which reads
            // Controller.Model.
            this.Controller = new MountItemPropertiesController(items);
        }

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = this.Controller.Model;
            // Appends the item name to the title from resources, so 'Properties' and 'a.txt' give
            // 'Properties - a.txt'.
            this.Text = String.Join(" - ", this.Text, model.Name);
            this.nameTextBox.Text = model.Name;
            this.typeTextBox.Text = model.TypeName;
            this.urlTextBox.Text = model.Url;
            this.sizeTextBox.Text = model.Length;
            this.storedSizeTextBox.Text = model.StoredLength;
            this.modifiedTextBox.Text = model.LastModified;
            // Null when several items are selected, so the picture box stays empty.
            var icon = model.Icon;
            if (icon != null)
            {
                // ToBitmap makes a new Bitmap for the form, which FormClosed disposes.
                this.pictureBox.Image = icon.ToBitmap();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void MountItemPropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in the designer, so Escape reaches this handler even while a text
            // box has focus.
            if (e.KeyData == Keys.Escape)
            {
                this.cancelButton_Click(sender, e);
                e.Handled = true;
            }
        }

        private void MountItemPropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.pictureBox.Image != null)
            {
                this.pictureBox.Image.Dispose();
            }
        }

        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The key is marked handled first and released again for every key except Ctrl+A, so
            // only that combination is consumed.
            e.Handled = true;
            var data = e.KeyData;
            if (data == (Keys.A | Keys.Control))
            {
                var textBox = (TextBox)sender;
                textBox.SelectAll();
                return;
            }

            e.Handled = false;
        }

        private void MountItemPropertiesForm_Shown(object sender, EventArgs e)
        {
            // BeginInvoke queues the work so the size calculation starts after Shown returns,
            // letting the dialog paint with the placeholder text first.
            this.BeginInvoke((MethodInvoker)(async () =>
            {
                // The second delegate lets CalcLength ask whether the form has already been
                // disposed.
                await this.Controller.CalcLength(
                    () =>
                    {
                        // The callback may run after the dialog has closed, so updating disposed
                        // controls is skipped.
                        if (!this.IsDisposed)
                        {
                            this.sizeTextBox.Text = this.Controller.Model.Length;
                            this.storedSizeTextBox.Text = this.Controller.Model.StoredLength;
                        }
                    },
                    () => this.IsDisposed);
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Releases the shell icon held by the model; the displayed bitmap was already
                // disposed on close.
                this.Controller.Model.Dispose();
            }

            base.Dispose(disposing);
        }
    }

    internal class MountItemPropertiesModel
    {
        /// <summary>
        /// Filled lazily for Items[0] and shared by Icon and TypeName; Dispose clears it when it
        /// holds an icon.
        /// </summary>
        private ShellInfo m_shellInfo;

        public MountItemPropertiesModel(ICloudItem[] items)
        {
            this.Items = items;
        }

        /// <summary>
        /// Null until the size calculation sets it, and Length shows the Calculating text until
        /// then.
        /// </summary>
        public long? CalcLength { get; set; }

        public long? StoredCalcLength { get; set; }

        public ICloudItem[] Items { get; private set; }

        /// <summary>
        /// When there is no icon, m_shellInfo is kept; otherwise the icon is disposed and the cache
        /// dropped, so a later Icon read queries the shell again.
        /// </summary>
        public void Dispose()
        {
            if (m_shellInfo != null && m_shellInfo.Icon != null)
            {
                m_shellInfo.Icon.Dispose();
                m_shellInfo = null;
            }
        }

        private void GetShellInfo(ICloudItem item)
        {
            // Only the first call queries the shell, so the cached result describes the item
            // passed first.
            if (m_shellInfo == null)
            {
                m_shellInfo = new ShellInfo();
                m_shellInfo.Attributes = ShellInfoAttributes.SmallIcon
                    | ShellInfoAttributes.SysIconIndex
                    | ShellInfoAttributes.TypeName;
                // Folders are described to the shell with the directory attribute, and every other
                // item as a normal file.
                m_shellInfo.FileAttributes = (item is MountFolderItem) ? FileAttributes.Directory : FileAttributes.Normal;
                ShellInfoHelper.GetShellInfo(item, m_shellInfo);
            }
        }

        public Icon Icon
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    this.GetShellInfo(this.Items[0]);
                    return m_shellInfo.Icon;
                }
                
                return null;
            }
        }

        public string Name
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    var item = this.Items[0];
                    return item.Name;
                }

                // All is true for an empty array, so no items gives the Folders text with a count
                // of 0.
                if (this.Items.All(x => x is MountFolderItem))
                {
                    return String.Format(Properties.Resources.Folders, this.Items.Length);
                }

                if (this.Items.Any(x => x is MountFolderItem))
                {
                    // Items that are neither folders nor blobs are left out of both counts; for
                    // example, 2 folders and 3 blobs give FoldersAndFiles with 2 and 3.
                    int folderCount = this.Items.Count(x => x is MountFolderItem);
                    int fileCount = this.Items.Count(x => x is MountBlobItem);
                    return String.Format(Properties.Resources.FoldersAndFiles, folderCount, fileCount);
                }
                else
                {
                    return String.Format(Properties.Resources.Files, this.Items.Length);
                }
            }
        }

        public string TypeName
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    var item = this.Items[0];
                    this.GetShellInfo(item);
                    return m_shellInfo.TypeName;
                }

                return Properties.Resources.NotApplicable;
            }
        }

        public string Url
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    // A single item that is not an IMountItem falls through to NotApplicable.
                    var item = this.Items[0] as IMountItem;
                    if (item is IMountItem)
                    {
                        // Trailing slashes are trimmed before unescaping, so '/docs/My%20Files/'
                        // is shown as '/docs/My Files'.
                        return Uri.UnescapeDataString(item.MountInfo.Path.TrimEnd('/'));
                    }
                }

                return Properties.Resources.NotApplicable;
            }
        }

        public string StoredLength
        {
            get
            {
                if (this.StoredCalcLength == null)
                {
                    return Properties.Resources.Calculating;
                }
                return FormatHelper.FormatSizeEx(this.StoredCalcLength.Value);
            }
        }

        public string Length
        {
            get
            {
                if (this.CalcLength == null)
                {
                    return Properties.Resources.Calculating;
                }
                return FormatHelper.FormatSizeEx(this.CalcLength.Value);
            }
        }

        public string LastModified
        {
            get
            {
                if (this.Items.Length == 1 && this.Items[0] is MountBlobItem)
                {
                    var lastModifiedUtc = ((MountBlobItem)this.Items[0]).LastModifiedUtc;
                    // A null or DateTime.MinValue time counts as unknown; any other time is shown
                    // in local time with the culture's general 'G' date-time pattern.
                    if (lastModifiedUtc != null && lastModifiedUtc.Value != DateTime.MinValue)
                    {
                        return lastModifiedUtc.Value.ToLocalTime().ToString("G");
                    }
                }

                return Properties.Resources.NotApplicable;
            }
        }
    }
}
