/*
 * Dialog that collects a label, description and region for a new affinity group and drives
 * AddAffinityGroupController. On load it binds the text boxes to the controller's model and
 * fetches regions in the background. The OK button is enabled only while the label is non-blank
 * and a region is chosen. Clicking OK copies the chosen region into the model and creates the
 * group. On success the dialog closes with DialogResult.OK; on failure it shows the error and
 * stays open.
 */
using System;
using System.Windows.Forms;

using TalraRo.AzureXplorer.Services.ManagementService;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Common;

using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class AddAffinityGroupForm : Form
    {
        private bool Updating { get; set; }

        public AddAffinityGroupController Controller { get; private set; }

        public AddAffinityGroupForm(ISubscriptionProperties subscription)
        {
            this.InitializeComponent();

            // Use VS's shell font for better compatibility with other VSIP forms
            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;

            this.Controller = new AddAffinityGroupController(subscription);            
        }

        /// <summary>
        /// Example: a label of three spaces trims to length 0, so OK stays disabled even with a
        /// region selected.
        /// </summary>
        private void EnableOKButton()
        {
            this.okButton.Enabled = this.labelTextBox.Text.Trim().Length > 0 &&
                this.regionComboBox.SelectedIndex >= 0;
        }

        private void AddAffinityGroupForm_Load(object sender, System.EventArgs e)
        {
            this.bindingSource.DataSource = this.Controller.Model;

            this.Cursor = Cursors.WaitCursor;

            this.Controller.LoadLocations(exc =>
            {
                // The worker can finish after the user has closed the dialog, so the callback
                // returns without touching any controls.
                if (this.IsDisposed)
                {
                    return;
                }

                this.Cursor = Cursors.Default;

                if (exc == null)
                {
                    this.regionComboBox.DataSource = this.Controller.Model.Locations;
                }
                else
                {
                    ShowError(exc);
                }
            });
        }

        private void nameTextBox_TextChanged(object sender, System.EventArgs e)
        {
            this.EnableOKButton();
        }

        private void regionComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.EnableOKButton();
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            // The region combo box is not bound to SelectedLocation, so the choice is copied by
            // hand before the worker reads the model. Disabling OK prevents a second create while
            // one is still pending.
            this.Controller.Model.SelectedLocation = (Location)this.regionComboBox.SelectedItem;
            this.okButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            
            this.Controller.CreateAffinityGroup(exc =>
            {
                if (this.IsDisposed)
                {
                    return;
                }

                this.Cursor = Cursors.Default;
                this.EnableOKButton();

                if (exc == null)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    ShowError(exc);
                }
            });
        }

        private static void ShowError(Exception exc)
        {
            // The message is chosen in this order: the ExtendedErrorInformation.ErrorMessage of an
            // AzureException, else the inner exception's message, else the exception's own
            // message.
            string message = (exc.InnerException ?? exc).Message;

            var azureExc = exc as AzureException;
            if (azureExc != null && azureExc.ExtendedErrorInformation != null)
            {
                message = azureExc.ExtendedErrorInformation.ErrorMessage;
            }

            VsMessageBox.Show(message, (string)null,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void labelTextBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOKButton();
        }
    }
}
