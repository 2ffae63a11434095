/*
 * Dialog that gathers a new Service Bus queue's path and settings and hands them to
 * CreateServiceBusQueueController. OK stays disabled while the trimmed path is empty. Clicking OK
 * locks the path box and the button and converts the spinner values to TimeSpan and long values.
 * The controller's callback then either closes the dialog or restores the inputs and shows the
 * error.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class CreateServiceBusQueueForm : Form
    {
        public CreateServiceBusQueueController Controller { get; private set; }

        public CreateServiceBusQueueForm(IServiceNamespaceProperties props)
        {
            InitializeComponent();
            Controller = new CreateServiceBusQueueController(props);

            // Set after InitializeComponent. The system icon title font is used when the shell
            // font is null.
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        void EnableOkButton()
        {
            okButton.Enabled = pathTextBox.Text.Trim().Length > 0;
        }

        private void CreateServiceBusQueueForm_Load(object sender, EventArgs e)
        {

        }        

        private void textBox_TextChanged(object sender, System.EventArgs e)
        {
            EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            pathTextBox.Enabled = false;
            okButton.Enabled = false;
            Cursor = Cursors.AppStarting;

            // The time to live's spinner goes past TimeSpan's range, which caps it.
            decimal ttlTicks = ttlNumericUpDown.Value * TimeSpan.TicksPerSecond;
            // The comparison is done in decimal, so an oversized value never reaches the long
            // cast. A tick count at or past TimeSpan.MaxValue.Ticks becomes TimeSpan.MaxValue.
            TimeSpan ttl = ttlTicks >= TimeSpan.MaxValue.Ticks ? TimeSpan.MaxValue : TimeSpan.FromTicks((long)ttlTicks);
            Controller.CreateQueue(pathTextBox.Text.Trim(), ttl, 
                TimeSpan.FromSeconds((double)timeWindowNumericUpDown.Value),
                TimeSpan.FromSeconds((double)lockDurationNumericUpDown.Value),
                (long)maxQueueSizeNumericUpDown.Value, 
                deadLetteringCheckBox.Checked,
                requiresDuplicateDetectionCheckBox.Checked,
                requiresSessionsCheckBox.Checked, 
                batchedCheckBox.Checked,
                (exc, result) => 
            {
                // The callback can arrive after the dialog has closed, so a disposed form is left
                // untouched.
                if (IsDisposed)
                {
                    return;
                }

                Cursor = Cursors.Default;

                // Success needs both no exception and a non-null result. A null result without an
                // exception shows the CannotCreateServiceBusQueue text.
                if (exc == null && result != null)
                {
                    // Setting DialogResult closes a form shown with ShowDialog.
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                else
                {
                    pathTextBox.Enabled = true;
                    // Recomputes OK from the path text rather than simply enabling it.
                    EnableOkButton();

                    VsMessageBox.Show(exc == null ? Resources.CannotCreateServiceBusQueue : exc.Message, null,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }
    }
}
