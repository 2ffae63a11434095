/*
 * Turns edits in this dialog into property changes on the controller's model, and shows a new
 * signature each time the model reports a change. Each date picker and permission box handler
 * writes one model property. The Load handler subscribes to the model's PropertyChanged; the
 * handler asks the controller for a signature, and keeps the old text if the format is rejected.
 * Choosing a policy puts the policy object in policyTextBox.Tag and its Id in the text. The
 * resulting TextChanged copies the policy into the model, then fills in and locks the controls the
 * policy covers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.QueueService;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// View to display and edit a Windows Azure queue shared access signature.
    /// </summary>
    internal partial class QueueSharedAccessSignatureForm : Form
    {
        /// <summary>
        /// Controller for this view.
        /// </summary>
        public QueueSharedAccessSignatureController Controller { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueSharedAccessSignatureForm"/>
        /// class for the specified queue.
        /// </summary>
        /// <param name="queue">Queue.</param>
        public QueueSharedAccessSignatureForm(Queue queue)
        {
            // Runs before the controller exists, which works because no handler wired here fires
            // until the form loads and the user interacts.
            this.InitializeComponent();

            this.Controller = new QueueSharedAccessSignatureController(queue);

            // Falls back to the system dialog font when the shell supplies none.
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.DialogFont;
        }

        private void SharedAccessSignatureForm_Load(object sender, EventArgs e)
        {
            // Expire one hour from now.
            // Checked first, so the value's ValueChanged finds the box checked and the expiry
            // reaches the model (Mono's Checked setter raises no ValueChanged).
            this.expiryDateTimePicker.Checked = true;
            // Local time, to match the picker, one hour ahead. This runs before the
            // PropertyChanged subscription below, so it sets the model without building a
            // signature yet.
            this.expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddHours(1);

            // Subscribed after the expiry is set, so the first signature comes from the process
            // box assignment that follows.
            this.Controller.Model.PropertyChanged += delegate(object s, EventArgs ee)
            {
                // The wait cursor and DoEvents let the cursor change paint before CreateSignature
                // runs on the UI thread. DoEvents also pumps other pending messages, so handlers
                // may re-enter here.
                this.Cursor = Cursors.WaitCursor;
                Application.DoEvents();

                try
                {
                    // Try to set the text. This might fail if the format is invalid,
                    // in which case the previous signature is kept.
                    this.signatureTextBox.Text = this.Controller.CreateSignature();
                }
                catch (InvalidOperationException)
                {
                    // Invalid format. Ignore.
                }
                finally
                {
                    // Restores the cursor even when an exception other than
                    // InvalidOperationException escapes.
                    this.Cursor = Cursors.Default;
                }
            };

            // Set initial value positive.
            this.processCheckBox.Checked = true;
        }

        private void startDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            // An unchecked picker sends null rather than its still-held Value.
            if (!this.startDateTimePicker.Checked)
            {
                this.Controller.Model.StartTime = null;
                return;
            }

            this.Controller.Model.StartTime = this.startDateTimePicker.Value;
        }

        private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            if (!this.expiryDateTimePicker.Checked)
            {
                this.Controller.Model.ExpiryTime = null;
                return;
            }

            this.Controller.Model.ExpiryTime = this.expiryDateTimePicker.Value;
        }

        /// <summary>
        /// Each permission box mirrors exactly one model flag, with no check on the other boxes.
        /// </summary>
        private void readCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.ReadAccess = this.readCheckBox.Checked;
        }

        private void addCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.AddAccess = this.addCheckBox.Checked;
        }

        private void updateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.UpdateAccess = this.updateCheckBox.Checked;
        }

        private void processCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.ProcessAccess = this.processCheckBox.Checked;
        }

        private void policyTextBox_TextChanged(object sender, EventArgs e)
        {
            // Tag must be null or a SharedAccessPolicy, or the cast throws. Tag is set before Text
            // in browseButton_Click and clearPolicyButton_Click, so it is already current here.
            var policy = (SharedAccessPolicy)this.policyTextBox.Tag;
            this.Controller.Model.Policy = policy;

            if (policy == null)
            {
                // No policy selected. All controls are enabled.
                this.startLabel.Enabled = this.startDateTimePicker.Enabled = true;
                this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = true;
                this.permissionsLabel.Enabled =
                    this.readCheckBox.Enabled =
                    this.addCheckBox.Enabled =
                    this.updateCheckBox.Enabled =
                    this.processCheckBox.Enabled = true;
                return;
            }

            // Disable start time if policy provides a start time, otherwise enable.
            this.startLabel.Enabled = this.startDateTimePicker.Enabled = !policy.StartTime.HasValue;
            // Checked and Value go through the picker, so startDateTimePicker_ValueChanged
            // forwards the policy's start time to the model. When the policy has no start, the
            // picker is unchecked but left enabled for the user's own value.
            this.startDateTimePicker.Checked = policy.StartTime.HasValue;
            if (this.startDateTimePicker.Checked)
            {
                this.startDateTimePicker.Value = policy.StartTime.Value;
            }

            // Disable expiry time if policy provides a expiry time, otherwise enable.
            this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = !policy.ExpiryTime.HasValue;
            this.expiryDateTimePicker.Checked = policy.ExpiryTime.HasValue;
            if (this.expiryDateTimePicker.Checked)
            {
                this.expiryDateTimePicker.Value = policy.ExpiryTime.Value;
            }

            // Disable permissions if policy provides permissions, otherwise enable.
            bool hasPermissions = SharedAccessPermissions.None != policy.Permissions;
            // With no permissions in the policy (None), the boxes stay enabled and keep whatever
            // the user had ticked.
            this.permissionsLabel.Enabled =
                this.readCheckBox.Enabled =
                this.addCheckBox.Enabled =
                this.updateCheckBox.Enabled =
                this.processCheckBox.Enabled = !hasPermissions;

            if (hasPermissions)
            {
                // Each box is set from HasPermission for its own flag. For example, a policy
                // carrying Read and Process ticks those two and clears Add and Update.
                this.readCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Read);
                this.addCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Add);
                this.updateCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Update);
                this.processCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Process);
            }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            // The dialog opens with the current model policy and queue and is disposed on exit.
            // Any result other than OK leaves the policy unchanged.
            using (var form = new QueuePolicyForm(null, this.Controller.Model.Policy, this.Controller.Model.Queue))
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                var selectedPolicy = form.Controller.Model.SelectedPolicy;
                this.policyTextBox.Tag = selectedPolicy;
                this.policyTextBox.Text = selectedPolicy.Id;
            }
        }

        private void clearPolicyButton_Click(object sender, EventArgs e)
        {
            // Tag is cleared before Text so the TextChanged handler reads a null policy and
            // re-enables every control.
            this.policyTextBox.Tag = null;
            this.policyTextBox.Text = string.Empty;
        }

        private void copyButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard.SetText throws on an empty string or a busy clipboard. Both cases are
                // swallowed, so copying with no signature does nothing.
                Clipboard.SetText(this.signatureTextBox.Text);
            }
            catch
            {
                // Ignore.
            }
        }
    }
}
