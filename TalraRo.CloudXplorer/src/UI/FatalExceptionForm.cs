/*
 * A dialog for a fatal exception that shows the exception text and lets the user send it with an
 * optional message, or close it with the Abort or Retry result set in the designer. Load fills the
 * trace label from the controller's model, and the send handler passes that label text and the
 * trimmed message to the controller.
 */
using System;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI {
    internal partial class FatalExceptionForm : Form {
        public FatalExceptionController Controller { get; private set; }

        public FatalExceptionForm(Exception exc) {
            this.InitializeComponent();
            this.Controller = new FatalExceptionController(exc);
        }

        private void FeedbackForm_Load(object sender, EventArgs e) {
            FormHelper.Init(this);

            this.stackTraceLabel.Text = this.Controller.Model.Exception.ToString();
        }

        /// <summary>
        /// The text box and all buttons are disabled during the upload so that no second send or
        /// dialog result can happen mid-send. The finally re-enables them even when the upload
        /// fails. The IsDisposed checks cover the form having closed before the await resumes. A
        /// failure skips the success box and shows the cannot-submit message with an error icon.
        /// </summary>
        private async void sendButton_Click(object sender, EventArgs e) {
            this.messageTextBox.Enabled = false;
            this.abortButton.Enabled = this.restartButton.Enabled = this.sendButton.Enabled = false;

            try {
                this.Cursor = Cursors.WaitCursor;

                try {
                    await this.Controller.SendFeedbackAsync(new FatalExceptionController.FeedbackData {
                        Message = this.messageTextBox.Text.Trim(),
                        StackTrace = this.stackTraceLabel.Text
                    });
                } finally {
                    if (!this.IsDisposed) {
                        this.Cursor = Cursors.Default;
                        this.abortButton.Enabled = this.restartButton.Enabled = this.sendButton.Enabled = true;
                        this.messageTextBox.Enabled = true;
                    }
                }

                if (!this.IsDisposed) {
                    TaskDialogMessageBox.Show(this, Resources.FeedbackSubmittedSuccessfully, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            } catch (Exception exc) {
                if (this.IsDisposed) {
                    return;
                }

                TaskDialogMessageBox.Show(this, exc != null ? Resources.CannotSubmitFeedback : Resources.FeedbackSubmittedSuccessfully, Resources.CloudXplorer, MessageBoxButtons.OK, exc != null ? MessageBoxIcon.Error : MessageBoxIcon.Information);
            }
        }
    }
}
