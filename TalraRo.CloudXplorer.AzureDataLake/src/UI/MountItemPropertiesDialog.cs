/*
 * Shows a properties dialog for mounted cloud items and fills in their combined sizes in the
 * background. The form builds a controller, which builds the model; Load copies the model's text
 * into read-only boxes, and Shown starts CalcLength. CalcLength walks the items on a worker task
 * and hands each partial total to the UI thread, where it is added to the model and the size boxes
 * are refreshed. Closing the form ends the walk through the cancel callback.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Azure.DataLake.Mount;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal class MountItemPropertiesController
    {
        public MountItemPropertiesModel Model
        {
            get;
            private set;
        }

        public MountItemPropertiesController(ICloudItem[] items)
        {
            Model = new MountItemPropertiesModel(items);
        }

        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            // Resetting both totals to zero replaces the model's calculating text with running
            // sums, starting from zero.
            Model.CalcLength = 0;
            Model.StoredCalcLength = 0;

            var items = Model.Items;
            // Captured on the calling thread, which is the UI thread when the form starts the
            // calculation, so the callback can update the model there.
            var context = SynchronizationContext.Current;
            var token = new CancellationTokenSource();
            Action<long, long> callback = (size, sizeOnDisk) =>
            {
                // Send blocks the worker until the UI thread has run this, so the token check
                // right after each callback already sees any cancellation requested here.
                context.Send(_ =>
                {
                    if (token.IsCancellationRequested)
                        return;
                    // A true cancel callback or a missing model stops further work; otherwise the
                    // sizes add to the totals. For example, files of 100 and 50 bytes stored as 80
                    // and 40 give 150 and 120.
                    if (cancelCallback() || Model == null)
                        token.Cancel();
                    else
                    {
                        Model.CalcLength += size;
                        Model.StoredCalcLength += sizeOnDisk;
                        updateCallback();
                    }
                }, null);
            };

            try
            {
                await Task.Run(async () =>
                {
                    foreach (var item in items)
                    {
                        var mountItem = (IMountItem)item;

                        if (item is ICloudBlobItem)
                        {
                            callback(item.Size.GetValueOrDefault(), mountItem.MountInfo.StoredSize.GetValueOrDefault());
                            token.Token.ThrowIfCancellationRequested();
                        }
                        else if (item is ICloudFolderItem)
                        {
                            long size = 0, sizeOnDisk = 0;
                            // Lists every file below the folder's prefix in one flattened pass and
                            // sums the sizes locally, so each folder costs one UI update instead
                            // of one per file.
                            var refData = await mountItem.GetMountPoint().ListAsync(mountItem.MountInfo.Prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, token.Token);
                            foreach (var data in refData)
                            {
                                size += data.Size.GetValueOrDefault();
                                sizeOnDisk += ((IMountItem)data).MountInfo.StoredSize.GetValueOrDefault();
                            }
                            if (size > 0 || sizeOnDisk > 0)
                            {
                                callback(size, sizeOnDisk);
                                token.Token.ThrowIfCancellationRequested();
                            }
                        }
                    }
                }, token.Token);
            }
            catch (Exception)
            {
                // Ignore. OperationCanceledException is thrown when cancelled, but can be ignored.
            }
            finally
            {
                // After a normal end or an error, the final totals are shown once more; after
                // cancellation the form may be gone, so no update is made.
                if (!token.IsCancellationRequested)
                    updateCallback();
                token.Dispose();
            }
        }
    }

    internal partial class MountItemPropertiesForm : Form
    {
        public MountItemPropertiesController Controller
        {
            get;
            private set;
        }

        public MountItemPropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();
            FormHelper.Init(this);

            Controller = new MountItemPropertiesController(items);
        }

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;

            // Appends the item name to the caption set in the designer, joined by a dash.
            Text = string.Join(" - ", this.Text, model.Name);
            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            urlTextBox.Text = model.Url;
            sizeTextBox.Text = model.Length;
            storedSizeTextBox.Text = model.StoredLength;
            modifiedTextBox.Text = model.LastModified;

            var icon = model.Icon;
            if (icon != null)
                this.pictureBox.Image = icon.ToBitmap();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void MountItemPropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see Escape before the focused box does.
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
                e.Handled = true;
            }
        }

        private void MountItemPropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // This image is the bitmap made by ToBitmap in Load and is owned by the form, apart
            // from the model's icon.
            if (pictureBox.Image != null)
                pictureBox.Image.Dispose();
        }

        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            switch (e.KeyData)
            {
                // Ctrl+A selects the whole URL; any other key is left unhandled so normal keys
                // still work.
                case Keys.A | Keys.Control:
                    ((TextBox)sender).SelectAll();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private void MountItemPropertiesForm_Shown(object sender, EventArgs e)
        {
            // Posting the calculation makes it start after the Shown handler returns, so the
            // dialog is painted first. IsDisposed guards the text boxes and also serves as the
            // cancel signal once the form is closed.
            this.BeginInvoke(new MethodInvoker(async () =>
            {
                await Controller.CalcLength(() =>
                {
                    if (!IsDisposed)
                    {
                        sizeTextBox.Text = Controller.Model.Length;
                        storedSizeTextBox.Text = Controller.Model.StoredLength;
                    }
                }, () => IsDisposed);
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                Controller.Model.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
