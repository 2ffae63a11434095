/*
 * Shows a read-only properties dialog for one or more buckets. The constructor builds a
 * BucketPropertiesController from the selected items, and Load copies that controller's model into
 * the text boxes. The size arrives later through a callback that checks IsDisposed, so nothing is
 * written after the form closes. Escape and the close button both end the dialog with
 * DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
    internal partial class BucketPropertiesForm : Form
    {
        #region Constructor

        public BucketPropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();
            FormHelper.Init(this);

            Controller = new BucketPropertiesController(items);
        }

        #endregion
        #region Properties

        public BucketPropertiesController Controller { get; private set; }

        #endregion
        #region Event Handlers

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;

            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            urlTextBox.Text = model.Url;
            accessTextBox.Text = model.Access;

            // The title loaded from resources is kept, and the model name is appended after a " -
            // " separator.
            Text = string.Join(" - ", new[] { Text, model.Name });

            // Deferred because we don't want it to block the update of the main form
            BeginInvoke(new MethodInvoker(async () =>
                await Controller.CalcLength(
                    () => { if (!IsDisposed) sizeTextBox.Text = model.Length; },
                    () => IsDisposed)));
        }

        private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in the designer, so Escape reaches this handler even while a text
            // box has focus.
            if (e.KeyData == Keys.Escape)
            {
                closeButton_Click(sender, EventArgs.Empty);
                e.Handled = true;
            }
        }

        private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The image is released here because disposing the picture box does not dispose its
            // Image.
            if (pictureBox.Image != null)
                pictureBox.Image.Dispose();
        }

        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl+A is consumed; the default branch hands every other key back to normal
            // text box handling.
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.Control | Keys.A:
                    urlTextBox.SelectAll();
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion
    }
}
