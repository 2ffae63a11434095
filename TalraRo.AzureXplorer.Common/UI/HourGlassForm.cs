using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Common.UI
{
    /// <summary>
    /// Progress dialog that runs WorkCallback on a background worker. The callback reports progress
    /// with ReportProgress(percent, message) and polls CancellationPending; the form ends with OK,
    /// Cancel (cancelled) or Abort (the callback threw; Error holds the exception).
    /// </summary>
    public class HourGlassForm : Form
    {
        private readonly BackgroundWorker worker;
        private readonly Label messageLabel;
        private readonly ProgressBar progressBar;
        private readonly Button cancelButton;
        private Action completed;
        private bool running;

        public HourGlassForm()
        {
            worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += OnDoWork;
            worker.ProgressChanged += OnProgressChanged;
            worker.RunWorkerCompleted += OnRunWorkerCompleted;

            messageLabel = new Label { AutoEllipsis = true, Location = new Point(12, 12), Size = new Size(376, 20) };
            progressBar = new ProgressBar { Location = new Point(12, 38), Size = new Size(376, 20), Minimum = 0, Maximum = 100 };
            cancelButton = new Button { Text = "Cancel", Location = new Point(313, 68), Size = new Size(75, 23) };
            cancelButton.Click += (sender, e) => RequestCancel();

            SuspendLayout();
            ClientSize = new Size(400, 103);
            Controls.AddRange(new Control[] { messageLabel, progressBar, cancelButton });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }

        /// <summary>
        /// The work to run; it receives the worker and the DoWork arguments (set Result, or Cancel).
        /// </summary>
        public Action<BackgroundWorker, DoWorkEventArgs> WorkCallback { get; set; }

        /// <summary>
        /// The exception the callback threw, when the form ended with Abort.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// The callback's DoWorkEventArgs.Result, when the form ended with OK.
        /// </summary>
        public object Result { get; private set; }

        /// <summary>
        /// Runs the work in a modal dialog and returns how it ended. With marquee the bar moves
        /// without a percentage until the work reports one.
        /// </summary>
        public DialogResult RunModal(bool marquee)
        {
            SetMarquee(marquee);
            ShowDialog();
            return DialogResult;
        }

        /// <summary>
        /// Runs the work in a modeless window; onCompleted runs on the UI thread once the work has
        /// ended and the window is hidden, and reads DialogResult, Error and Result.
        /// </summary>
        public void Run(Action onCompleted)
        {
            completed = onCompleted;
            SetMarquee(true);
            Show();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            running = true;
            worker.RunWorkerAsync();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The window stays until the work has stopped; closing it asks the work to cancel.
            if (running)
            {
                e.Cancel = true;
                RequestCancel();
            }
            base.OnFormClosing(e);
        }

        private void SetMarquee(bool marquee)
        {
            progressBar.Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
        }

        private void RequestCancel()
        {
            if (running && !worker.CancellationPending)
            {
                cancelButton.Enabled = false;
                worker.CancelAsync();
            }
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            if (WorkCallback != null)
            {
                WorkCallback((BackgroundWorker)sender, e);
            }
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var message = e.UserState as string;
            if (message != null)
            {
                messageLabel.Text = message;
            }
            if (e.ProgressPercentage > 0 && progressBar.Style == ProgressBarStyle.Marquee)
            {
                SetMarquee(false);
            }
            progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
        }

        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            running = false;
            DialogResult result;
            if (e.Error != null)
            {
                Error = e.Error;
                result = DialogResult.Abort;
            }
            else if (e.Cancelled || worker.CancellationPending)
            {
                result = DialogResult.Cancel;
            }
            else
            {
                Result = e.Result;
                result = DialogResult.OK;
            }

            if (Modal)
            {
                DialogResult = result;
                return;
            }

            // Modeless: keep the form undisposed for the callback, which disposes it.
            DialogResult = result;
            Hide();
            if (completed != null)
            {
                completed();
            }
        }
    }
}
