/*
 * Dialog that composes a queue message with a time-to-live. The text box binds to the model's
 * MessageText. Save folds the four up-down values into the model's TimeToLive and locks the inputs
 * while the controller creates the message. The controller's callback then unlocks the inputs and
 * either shows the error or closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VSXtra.Shell;
using System.Diagnostics.Contracts;
using TalraRo.AzureXplorer.Services.QueueService;

namespace TalraRo.AzureXplorer.UI
{
    partial class CreateMessageForm : Form
    {
        private CreateMessageController Controller { get; set; }

        public CreateMessageForm(CreateMessageController controller)
        {
            InitializeComponent();
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
            this.Controller = controller;
        }

        private void EnableTtlControls(bool enable)
        {
            ttlDaysUpDown.Enabled = ttlHoursUpDown.Enabled = ttlMinutesUpDown.Enabled = ttlSecondsUpDown.Enabled = enable;
            ttlDaysLabel.Enabled = ttlHoursLabel.Enabled = ttlMinutesLabel.Enabled = ttlSecondsLabel.Enabled = enable;
        }

        private void EnableSaveButton()
        {
            // Whitespace-only text counts as empty, so a message of three spaces keeps Save
            // disabled.
            saveButton.Enabled = messageTextBox.Text.Trim().Length > 0;
        }

        private void CreateMessageForm_Load(object sender, EventArgs e)
        {
            this.bindingSource.DataSource = this.Controller.Model;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // The values map to days, hours, minutes and seconds. For example, 1, 2, 3, 4 gives
            // 1.02:03:04. The designer caps these at 7, 23, 59 and 59, and defaults to seven days.
            this.Controller.Model.TimeToLive = new TimeSpan((int)this.ttlDaysUpDown.Value, (int)this.ttlHoursUpDown.Value, (int)this.ttlMinutesUpDown.Value, (int)this.ttlSecondsUpDown.Value);

            EnableTtlControls(false);
            saveButton.Enabled = false;
            messageTextBox.Enabled = false;
            this.Cursor = Cursors.AppStarting;

            this.Controller.CreateMessage((Exception exc) =>
            {
                // The callback may arrive after the user has closed the dialog, so it does no UI
                // work once the form is disposed.
                if (this.IsDisposed)
                    return;

                this.Cursor = Cursors.Default;
                // Save's state is recomputed from the current text rather than simply turned back
                // on.
                EnableSaveButton();
                EnableTtlControls(true);
                messageTextBox.Enabled = true;

                // On failure the dialog stays open with the entered values, so the user can try
                // again.
                if (exc != null)
                {
                    VsMessageBox.Show(exc.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                DialogResult = DialogResult.OK;
                Close();
            });
        }

        private void messageTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableSaveButton();
        }

        private void messageTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The equality test matches exactly Ctrl+A; Ctrl+Shift+A is not caught. Marking the
            // event handled stops further processing of the keystroke.
            if (e.KeyData == (Keys.Control | Keys.A))
            {
                messageTextBox.SelectAll();
                e.Handled = true;
            }
        }
    }
}
