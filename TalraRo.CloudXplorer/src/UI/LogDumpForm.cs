/*
 * A dialog that shows the lines held by the resolved LoggingManager in a text box, where Ctrl+A
 * selects everything.
 */
using System;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using System.Linq;
using TalraRo.CloudXplorer.Common.Logging;

namespace TalraRo.CloudXplorer.UI {
    internal partial class LogDumpForm : Form {
        public LogDumpForm() {
            InitializeComponent();
        }

        private void FeedbackForm_Load(object sender, EventArgs e) {
            FormHelper.Init(this);

            try {
                // If creating the Consolas font fails, the error is swallowed and the designer
                // font stays.
                logTextBox.Font = new System.Drawing.Font("Consolas", 10.5f);
            } catch (Exception) {
            }

            // BeginInvoke defers fetching and assigning the lines until after Load returns, so the
            // form can finish showing first.
            BeginInvoke((MethodInvoker) (() => {
                logTextBox.Lines = IoC.Resolve<LoggingManager>().GetLoggingLines().ToArray();
            }));
        }

        private void logTextBox_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyData == (Keys.Control | Keys.A)) {
                logTextBox.SelectAll();
                e.Handled = true;
            }
        }
    }
}
