using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Common.UI
{
    /// <summary>
    /// What the progress dialog shows the operation doing.
    /// </summary>
    public enum OperationMode
    {
        Preparing,
        Query,
        Processing,
        Operation
    }

    /// <summary>
    /// The operation the progress dialog reports on.
    /// </summary>
    public enum OperationAction
    {
        None,
        DeleteEntities,
        StreamDelete
    }

    /// <summary>
    /// A modeless progress dialog for a long operation on table rows: ShowDialog returns at once,
    /// the caller updates Count, Value and ItemPath from the UI thread, reads IsCancelled, and
    /// closes it with CloseDialog.
    /// </summary>
    public class OperationsProgressDialog : IDisposable
    {
        private readonly Form m_form;
        private readonly Label m_sourceLabel;
        private readonly Label m_itemLabel;
        private readonly Label m_countLabel;
        private readonly ProgressBar m_progressBar;
        private readonly Button m_cancelButton;
        private OperationMode m_mode;
        private ulong m_value;
        private ulong m_totalValue = 100;
        private ulong m_count;
        private DateTime m_start = DateTime.UtcNow;

        public OperationsProgressDialog()
        {
            m_form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                ClientSize = new Size(420, 130),
                Font = SystemFonts.DialogFont
            };
            m_sourceLabel = new Label { Location = new Point(12, 10), Size = new Size(396, 18), AutoEllipsis = true };
            m_itemLabel = new Label { Location = new Point(12, 30), Size = new Size(396, 18), AutoEllipsis = true };
            m_progressBar = new ProgressBar { Location = new Point(12, 52), Size = new Size(396, 18), Style = ProgressBarStyle.Marquee };
            m_countLabel = new Label { Location = new Point(12, 76), Size = new Size(300, 18) };
            m_cancelButton = new Button { Text = "Cancel", Location = new Point(333, 96), Size = new Size(75, 25) };
            m_cancelButton.Click += (sender, e) =>
            {
                IsCancelled = true;
                m_cancelButton.Enabled = false;
            };
            m_form.FormClosing += (sender, e) =>
            {
                // Closing the window by hand counts as Cancel; CloseDialog closes it for good.
                if (e.CloseReason == CloseReason.UserClosing && !m_closing)
                {
                    e.Cancel = true;
                    IsCancelled = true;
                }
            };
            m_form.Controls.AddRange(new Control[] { m_sourceLabel, m_itemLabel, m_progressBar, m_countLabel, m_cancelButton });
        }

        private bool m_closing;

        public OperationAction Action { get; set; }

        public OperationMode Mode
        {
            get { return m_mode; }
            set
            {
                m_mode = value;
                // Until the operation runs, the totals are unknown.
                m_progressBar.Style = value == OperationMode.Operation || value == OperationMode.Processing ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
            }
        }

        public string SourcePath
        {
            get { return m_sourceLabel.Text; }
            set { m_sourceLabel.Text = value; m_form.Text = value; }
        }

        public bool DisplaysTargetPath { get; set; }

        public string ItemPath
        {
            get { return m_itemLabel.Text; }
            set { m_itemLabel.Text = value; }
        }

        public ulong TotalCount { get; set; }

        public ulong Count
        {
            get { return m_count; }
            set
            {
                m_count = value;
                m_countLabel.Text = TotalCount > 0 ? string.Format("{0} / {1}", value, TotalCount) : value.ToString();
            }
        }

        public ulong TotalValue
        {
            get { return m_totalValue; }
            set { m_totalValue = value; UpdateBar(); }
        }

        public ulong Value
        {
            get { return m_value; }
            set { m_value = value; UpdateBar(); }
        }

        public bool ShowsTimeRemaining { get; set; }

        public bool IsCancelled { get; private set; }

        public IntPtr Handle
        {
            get { return m_form.Handle; }
        }

        /// <summary>
        /// The elapsed time (and the remaining time shown) counts from here.
        /// </summary>
        public void ResetTimer()
        {
            m_start = DateTime.UtcNow;
        }

        /// <summary>
        /// Shows the dialog without blocking.
        /// </summary>
        public void ShowDialog(IWin32Window owner)
        {
            if (owner != null)
            {
                m_form.Show(owner);
            }
            else
            {
                m_form.Show();
            }
        }

        public void CloseDialog()
        {
            m_closing = true;
            m_form.Close();
        }

        private void UpdateBar()
        {
            if (m_totalValue == 0)
            {
                return;
            }
            int percent = (int)Math.Min(100, m_value * 100 / m_totalValue);
            m_progressBar.Value = percent;
            if (ShowsTimeRemaining && percent > 0)
            {
                var elapsed = DateTime.UtcNow - m_start;
                var remaining = TimeSpan.FromTicks(elapsed.Ticks * (100 - percent) / percent);
                m_form.Text = string.Format("{0}% - {1:hh\\:mm\\:ss}", percent, remaining);
            }
        }

        public void Dispose()
        {
            m_form.Dispose();
        }
    }
}
