using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Properties;

namespace TalraRo.TableXplorer.UI
{
    /// <summary>
    /// Reports an unhandled error (or, without one, takes the user's feedback): the user may add a
    /// message and send the report; Retry restarts the program, Close ends it.
    /// </summary>
    internal class FatalExceptionForm : DpiAwareForm
    {
        private readonly TextBox m_messageTextBox = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, Name = "messageTextBox" };
        private readonly Button m_sendButton = new Button { Text = "Send", Name = "sendButton", AutoSize = true };

        public FatalExceptionForm(Exception exception)
        {
            Controller = new FatalExceptionController(exception);
            Text = Resources.TableXplorer;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 320);
            MinimizeBox = false;
            ShowInTaskbar = exception != null;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Name = "closeButton" };
            buttons.Controls.Add(close);
            if (exception != null)
            {
                buttons.Controls.Add(new Button { Text = "Restart", DialogResult = DialogResult.Retry, Name = "retryButton" });
            }
            buttons.Controls.Add(m_sendButton);
            var details = new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Name = "detailsTextBox",
                Text = exception == null ? string.Empty : exception.ToString()
            };
            var prompt = new Label
            {
                Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(0, 4, 0, 4),
                Text = exception == null ? "Your feedback:" : "An unexpected error occurred. Please describe what you were doing:"
            };
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, Panel2Collapsed = exception == null };
            split.Panel1.Controls.Add(m_messageTextBox);
            split.Panel2.Controls.Add(details);
            Controls.Add(split);
            Controls.Add(prompt);
            Controls.Add(buttons);
            CancelButton = close;
            m_sendButton.Click += (sender, e) => Send();
        }

        public FatalExceptionController Controller { get; private set; }

        private void Send()
        {
            var exception = Controller.Model.Exception;
            m_sendButton.Enabled = false;
            Cursor = Cursors.WaitCursor;
            Controller.SendFeedback(
                new FatalExceptionController.FeedbackData { Message = m_messageTextBox.Text, StackTrace = exception == null ? null : exception.ToString() },
                error =>
                {
                    Cursor = Cursors.Default;
                    m_sendButton.Enabled = error != null;
                    TaskDialogMessageBox.Show(this,
                        error == null ? Resources.FeedbackSubmittedSuccessfully : Resources.CannotSubmitFeedback,
                        Resources.TableXplorer, MessageBoxButtons.OK,
                        error == null ? MessageBoxIcon.Information : MessageBoxIcon.Error);
                });
        }
    }
}
