/*
 * Dialog that collects an optional email and a feedback message and submits them through a
 * FeedbackController. The send button is enabled only while the message has non-whitespace text.
 * During a send, all inputs are disabled. Afterwards the form either shows a success message and
 * closes, or shows an error and stays open with its inputs restored so the user can retry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI
{
    partial class FeedbackForm : Form
    {
        #region Fields

        FeedbackController Controller;

        #endregion

        #region Constructors

        public FeedbackForm()
        {
            InitializeComponent();

            Controller = new FeedbackController();
        }

        #endregion


        #region Event Handlers

        private void FeedbackForm_Load(object sender, EventArgs e)
        {
            FormHelper.Init(this);

            // The message box uses a font 1.25 times the form's font size, e.g. 8pt becomes 10pt.
            feedbackTextBox.Font = new Font(Font.FontFamily, Font.Size * 1.25f);
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only text counts as empty, so "   " keeps the button disabled.
            sendButton.Enabled = feedbackTextBox.Text.Trim().Length > 0;
        }

        private async void sendButton_Click(object sender, EventArgs e)
        {
            sendButton.Enabled = false;
            emailTextBox.Enabled = feedbackTextBox.Enabled = false;

            try
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    // Both fields are trimmed first, so the controller drops any field that is
                    // blank after trimming.
                    await Controller.SendFeedbackAsync(new FeedbackController.FeedbackData
                    {
                        Email = emailTextBox.Text.Trim(),
                        Message = feedbackTextBox.Text.Trim(),
                    });
                }
                finally
                {
                    // The form may have been closed while the upload was pending, so controls are
                    // touched only if it still exists.
                    if (!IsDisposed)
                    {
                        Cursor = Cursors.Default;

                        // restore controls
                        emailTextBox.Enabled
                            = feedbackTextBox.Enabled
                            = sendButton.Enabled = true;
                    }
                }

                if (!IsDisposed)
                {
                    TaskDialogMessageBox.Show(
                        this,
                        Resources.FeedbackSubmittedSuccessfully,
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);

                    Close();
                }
            }
            catch (Exception ex)
            {
                // ignore if disposed
                if (IsDisposed)
                {
                    // Errors from a send whose form is already gone are swallowed without any
                    // message.
                    return;
                }

                // report failure
                TaskDialogMessageBox.Show(
                    this,
                    Resources.CannotSubmitFeedback,
                    Resources.CloudXplorer,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        
        #endregion

        private void feedbackTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the exact Ctrl+A combination selects all message text; the key is then marked
            // handled.
            if (e.KeyData == (Keys.Control | Keys.A))
            {
                feedbackTextBox.SelectAll();
                e.Handled = true;
            }
        }
    }
}
