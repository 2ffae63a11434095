using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Logging;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.UI
{
    /// <summary>
    /// The request log: the lines the LoggingManager keeps (requests, responses, errors).
    /// </summary>
    internal class LogDumpForm : DpiAwareForm
    {
        private readonly TextBox m_logTextBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Name = "logTextBox" };

        public LogDumpForm()
        {
            Text = "Request Log";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(720, 420);
            MinimizeBox = false;
            ShowInTaskbar = false;
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom, Name = "closeButton" };
            Controls.Add(m_logTextBox);
            Controls.Add(close);
            CancelButton = close;
            try
            {
                m_logTextBox.Font = new Font(FontFamily.GenericMonospace, 9f);
            }
            catch (Exception)
            {
            }
            m_logTextBox.KeyDown += (sender, e) =>
            {
                if (e.KeyData == (Keys.Control | Keys.A))
                {
                    m_logTextBox.SelectAll();
                    e.Handled = true;
                }
            };
            Load += (sender, e) => m_logTextBox.Lines = IoC.Resolve<LoggingManager>().GetLoggingLines().ToArray();
        }
    }
}
