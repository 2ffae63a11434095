/*
 * Read-only properties dialog for mount items. The constructor creates the controller and its
 * model, and Load copies the model's display strings and icon into the controls. Shown starts the
 * size calculation, which refreshes the two size boxes as totals arrive; closing the form disposes
 * the icon bitmap and Dispose releases the model.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    partial class MountItemPropertiesForm : Form
    {
        public MountItemPropertiesController Controller { get; private set; }

        public MountItemPropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();
            Controller = new MountItemPropertiesController(items);

            Common.FormHelper.Init(this);
        }

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;
            // The item name is appended to the designer title, separated by " - ".
            Text = String.Join(" - ", Text, model.Name);
            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            urlTextBox.Text = model.Url;
            sizeTextBox.Text = model.Length;
            storedSizeTextBox.Text = model.StoredLength;
            modifiedTextBox.Text = model.LastModified;

            var icon = model.Icon;
            if (icon != null)
            {
                // ToBitmap creates a new bitmap owned by this form, which FormClosed disposes.
                pictureBox.Image = icon.ToBitmap();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void MountItemPropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see Escape before the focused control, so Escape closes the
            // dialog like the cancel button.
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
                e.Handled = true;
            }
        }

        private void MountItemPropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (pictureBox.Image != null)
            {
                pictureBox.Image.Dispose();
            }
        }

        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects the whole URL; every other key is passed on unhandled.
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
            // BeginInvoke defers the calculation until after Shown returns. Passing IsDisposed as
            // the cancel check stops the scan once the form is gone, and the update also checks
            // IsDisposed before touching the text boxes.
            BeginInvoke(new MethodInvoker(async () =>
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
                {
                    components.Dispose();
                }

                // The model is released together with the form's components.
                Controller.Model.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
