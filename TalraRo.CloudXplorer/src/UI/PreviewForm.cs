using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI
{
    /// <summary>
    /// Tool window that hosts the preview pane; PreviewManager fills ContainingPanel and shows or
    /// hides the window.
    /// </summary>
    internal class PreviewForm : Form
    {
        public PreviewForm()
        {
            this.Text = "Preview";
            this.ClientSize = new Size(400, 400);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.ContainingPanel = new Panel { Dock = DockStyle.Fill };
            this.Controls.Add(this.ContainingPanel);
        }

        public Panel ContainingPanel { get; private set; }

        /// <summary>
        /// Closing only hides the window, so the pane can be shown again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }

            base.OnFormClosing(e);
        }
    }
}
