/*
 * Dialog that displays read-only properties of mounted items and fills in their sizes
 * asynchronously after it appears. The form owns a controller whose model supplies every displayed
 * string. Load writes the initial values, in which the sizes still read as Calculating. Shown
 * starts the size calculation, whose callbacks rewrite the two size boxes. Closing disposes the
 * bitmap made from the model's icon, and Dispose releases the model's cached shell icon.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Mount;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal partial class MountItemPropertiesForm : Form
    {
        public MountItemPropertiesController Controller { get; private set; }

        public MountItemPropertiesForm(ICloudItem[] items)
        {
            this.InitializeComponent();
            this.Controller = new MountItemPropertiesController(items);
            FormHelper.Init(this);
        }

        private void PropertiesForm_Load(Object sender, EventArgs e)
        {
            MountItemPropertiesModel model = this.Controller.Model;

            // The caption keeps its designer text and appends the item name, joined with " - ".
            this.Text = String.Join(" - ", this.Text, model.Name);
            this.nameTextBox.Text = model.Name;
            this.typeTextBox.Text = model.TypeName;
            this.urlTextBox.Text = model.Url;
            this.sizeTextBox.Text = model.Length;
            this.storedSizeTextBox.Text = model.StoredLength;
            this.modifiedTextBox.Text = model.LastModified;

            Icon icon = model.Icon;
            if (icon != null)
            {
                // ToBitmap gives the form its own image, which FormClosed disposes, so the model's
                // icon can be released separately.
                this.pictureBox.Image = icon.ToBitmap();
            }
        }

        private void cancelButton_Click(Object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void MountItemPropertiesForm_KeyDown(Object sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so Escape reaches this handler even while a child
            // control has focus.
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

        /// <summary>
        /// Ctrl+A selects all text of the read-only URL box. Other keys are left unhandled for
        /// default processing.
        /// </summary>
        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            switch (e.KeyData)
            {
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
            // BeginInvoke queues the work so that the calculation starts after Shown returns. The
            // async lambda runs on the UI thread, which gives CalcLength the context it captures
            // for its updates.
            this.BeginInvoke((MethodInvoker)(async () =>
            {
                await this.Controller.CalcLength(
                    () =>
                    {
                        // The form can close mid-calculation. The IsDisposed checks skip updates
                        // to controls that are gone and, through the cancel callback, stop the
                        // controller.
                        if (!this.IsDisposed)
                        {
                            this.sizeTextBox.Text = this.Controller.Model.Length;
                            this.storedSizeTextBox.Text = this.Controller.Model.StoredLength;
                        }
                    },
                    () => this.IsDisposed);
            }));
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                this.Controller.Model.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
