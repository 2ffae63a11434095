/*
 * Shows a properties dialog for selected mount items. Load fills the text boxes from the model
 * once. Shown then starts the controller's size calculation, which refreshes the two size boxes as
 * totals arrive and stops once the form is disposed. Escape or the cancel button closes the
 * dialog, and the bitmap made from the model's icon is disposed when the form closes.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    internal partial class MountItemPropertiesForm : Form
    {
        public MountItemPropertiesController Controller { get; private set; }

        public MountItemPropertiesForm(Common.Storage.ICloudItem[] items)
        {
            this.InitializeComponent();
            FormHelper.Init(this);
            // The controller is created after InitializeComponent, but the handlers that read it
            // run only later, on Load and Shown.
            this.Controller = new MountItemPropertiesController(items);
        }

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = this.Controller.Model;

            // Appends " - " and the model's name to the title text from the designer resources.
            this.Text = string.Join(" - ", this.Text, model.Name);

            this.nameTextBox.Text = model.Name;
            this.typeTextBox.Text = model.TypeName;
            this.urlTextBox.Text = model.Url;
            this.sizeTextBox.Text = model.Length;
            this.storedSizeTextBox.Text = model.StoredLength;
            this.modifiedTextBox.Text = model.LastModified;

            var icon = model.Icon;
            
            if (icon != null)
            {
                // ToBitmap makes a separate image that this form owns and disposes on close. The
                // icon itself stays with the model, which disposes it in Dispose.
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
            // KeyPreview is set in the designer, so the form sees Escape before the focused child
            // control does.
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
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
            // Ctrl+A selects all text in the read-only URL box, and every other key goes on to
            // normal handling.
            e.Handled = true;

            switch (e.KeyData)
            {
                case Keys.Control | Keys.A:
                    ((TextBox)sender).SelectAll();
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        private void MountItemPropertiesForm_Shown(object sender, EventArgs e)
        {
            // BeginInvoke queues the start so the Shown handler returns first. The lambda runs on
            // the UI thread, so CalcLength captures the UI SynchronizationContext, and IsDisposed
            // serves as its stop signal once the dialog has closed.
            this.BeginInvoke(new MethodInvoker(async () =>
            {
                await this.Controller.CalcLength(() =>
                {
                    if (!this.IsDisposed)
                    {
                        this.sizeTextBox.Text = this.Controller.Model.Length;
                        this.storedSizeTextBox.Text = this.Controller.Model.StoredLength;
                    }
                }, () => this.IsDisposed);
            }));
        }
    }
}
