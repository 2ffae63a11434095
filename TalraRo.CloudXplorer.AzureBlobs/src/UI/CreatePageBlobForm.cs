/*
 * Collects a page blob name and a size in one of two units, converts the size to bytes and passes
 * both to the controller, closing with OK only when creation succeeds. Inputs stay disabled while
 * the create runs and are re-enabled afterwards whether it worked or failed.
 */
#region

using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

#endregion

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal partial class CreatePageBlobForm : Form
    {
        #region Controller

        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public CreatePageBlobController Controller { get; private set; }

        #endregion

        #region Construction

        public CreatePageBlobForm(ICloudItem parent)
        {
            InitializeComponent();

            FormHelper.Init(this);
            
            Controller = new CreatePageBlobController(parent);
        }

        #endregion

        #region helper methods

        /// <summary>
        /// OK needs a name that is not blank after trimming and a chosen unit; the name itself is
        /// passed on untrimmed.
        /// </summary>
        private void EnableOkButton()
        {
            okButton.Enabled = textBox.Text.Trim().Length > 0 && !(sizeComboBox.SelectedIndex < 0);
        }

        #endregion

        #region events
        
        private void CreatePageBlobForm_Load(object sender, EventArgs e)
        {
            // Unit index 1 selects the larger multiplier, so the default request is 1 × 1073741824
            // bytes.
            this.sizeComboBox.SelectedIndex = 1;
            this.sizeNumericUpDown.Value = 1M;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            this.textBox.Enabled =
                this.sizeNumericUpDown.Enabled = this.sizeComboBox.Enabled =
                    this.okButton.Enabled = false;

            string name = this.textBox.Text;
            long size = (long)this.sizeNumericUpDown.Value;
            var index = this.sizeComboBox.SelectedIndex;
            // Index 0 multiplies by 2^20 and any other index by 2^30; for example 5 at index 0
            // gives 5242880 bytes, and the maximum 1023 at index 1 gives 1098437885952, well
            // inside a long.
            if (index == 0) size = size * 1048576L; else size = size * 1073741824L;

            try
            {
                Cursor = Cursors.WaitCursor;

                try
                {
                    await Controller.CreateAsync(name, size);

                    if (IsDisposed) return;
                }
                finally
                {
                    // The controls are restored before the catch below shows any error, so the
                    // user can correct the input and retry.
                    if (!IsDisposed)
                    {
                        textBox.Enabled = true;
                        sizeNumericUpDown.Enabled = sizeComboBox.Enabled = true;
                        EnableOkButton();
                        
                        Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (IsDisposed) return;

                TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void sizeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        #endregion
    }
}
