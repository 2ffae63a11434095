/*
 * Properties dialog for a folder selection. It creates a controller from the given items, fills
 * the name, type and path boxes from the model on load, and then starts the size calculation. Each
 * refresh writes the model's formatted length into the size box. Disposing the form is what
 * signals the controller to stop.
 */
using System;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    internal partial class FolderPropertiesForm : Form
    {
        public FolderPropertiesController Controller { get; private set; }

        public FolderPropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();

            FormHelper.Init(this);
            
            Controller = new FolderPropertiesController(items);
        }

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;
            Text = string.Join(" - ", Text, model.Name);

            nameTextBox.Text = model.Name;

            typeTextBox.Text = model.Type;
            urlTextBox.Text = model.Path;

            // BeginInvoke defers the calculation until Load has returned, while CalcLength still
            // captures the UI thread's context. The IsDisposed check stops writes to a closed
            // form, and the second lambda reports disposal as cancellation.
            BeginInvoke((Action)(async () =>
            {
                await Controller.CalcLength(() =>
                {
                    if (!IsDisposed)
                    {
                        sizeTextBox.Text = model.Length;
                    }
                }, () => IsDisposed);
            }));
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is routed through the cancel handler and marked handled so it goes no
            // further.
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
                e.Handled = true;
            }
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
        }

        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Handled is preset and cleared in the default branch, so only Ctrl+A is consumed,
            // selecting the whole path.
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
    }
}
