using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Common.UI
{
    /// <summary>
    /// Runs a long job on a worker task behind a modal progress dialog with a Cancel button.
    /// RunModal returns OK when the job finished (Result holds its value), Cancel when it was
    /// cancelled, Abort when it failed (Error holds the exception).
    /// </summary>
    public class HourGlassForm : DpiAwareForm
    {
        private readonly CancellationTokenSource m_cancellation = new CancellationTokenSource();
        private readonly ProgressBar m_progressBar;
        private readonly Label m_statusLabel;
        private readonly Button m_cancelButton;
        protected readonly TableLayoutPanel ContentPanel;

        public HourGlassForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 110);
            m_statusLabel = new Label { Dock = DockStyle.Fill, AutoEllipsis = true, Name = "statusLabel" };
            m_progressBar = new ProgressBar { Dock = DockStyle.Fill, Style = ProgressBarStyle.Marquee, Name = "progressBar" };
            m_cancelButton = new Button { Text = "Cancel", Anchor = AnchorStyles.Right, Name = "cancelButton" };
            m_cancelButton.Click += (sender, e) =>
            {
                m_cancelButton.Enabled = false;
                m_cancellation.Cancel();
            };
            ContentPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, Padding = new Padding(8) };
            ContentPanel.Controls.Add(m_statusLabel);
            ContentPanel.Controls.Add(m_progressBar);
            ContentPanel.Controls.Add(m_cancelButton);
            Controls.Add(ContentPanel);
            CancelButton = m_cancelButton;
        }

        /// <summary>
        /// The job: it gets the cancellation token and a progress callback (percent, or a
        /// negative value for none, and a message), and returns the result.
        /// </summary>
        public Func<CancellationToken, Action<int, string>, object> WorkCallback { get; set; }

        public object Result { get; private set; }

        public Exception Error { get; private set; }

        public DialogResult RunModal(IWin32Window owner)
        {
            Shown += (sender, e) => Start();
            return ShowDialog(owner);
        }

        protected virtual object RunWork(CancellationToken token, Action<int, string> progress)
        {
            return WorkCallback(token, progress);
        }

        protected void Post(Action action)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(action);
            }
        }

        private void Start()
        {
            var token = m_cancellation.Token;
            Action<int, string> progress = (percent, message) => Post(() => SetProgress(percent, message));
            Task.Factory.StartNew(() => RunWork(token, progress), token, TaskCreationOptions.LongRunning, TaskScheduler.Default)
                .ContinueWith(task => Post(() =>
                {
                    if (task.IsCanceled || token.IsCancellationRequested)
                    {
                        DialogResult = DialogResult.Cancel;
                    }
                    else if (task.IsFaulted)
                    {
                        Error = task.Exception.InnerException ?? task.Exception;
                        DialogResult = DialogResult.Abort;
                    }
                    else
                    {
                        Result = task.Result;
                        DialogResult = DialogResult.OK;
                    }
                }));
        }

        private void SetProgress(int percent, string message)
        {
            if (message != null)
            {
                m_statusLabel.Text = message;
            }
            if (percent >= 0)
            {
                m_progressBar.Style = ProgressBarStyle.Blocks;
                m_progressBar.Value = Math.Min(100, percent);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_cancellation.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// An HourGlassForm whose job also writes lines to a log shown in the dialog.
    /// </summary>
    public class HourGlassWithLogForm : HourGlassForm
    {
        private readonly TextBox m_log;

        public HourGlassWithLogForm()
        {
            ClientSize = new Size(520, 320);
            m_log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Name = "logTextBox" };
            ContentPanel.Controls.Add(m_log);
            ContentPanel.SetRow(m_log, 2);
            FormBorderStyle = FormBorderStyle.Sizable;
        }

        public new Func<CancellationToken, Action<int, string>, Action<string>, object> WorkCallback { get; set; }

        protected override object RunWork(CancellationToken token, Action<int, string> progress)
        {
            return WorkCallback(token, progress, line => Post(() => m_log.AppendText(line + Environment.NewLine)));
        }
    }
}
