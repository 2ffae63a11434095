using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraWaitForm;

namespace TalraRo.TableXplorer.UI
{
    /// <summary>
    /// Shown over the main window while a table form opens.
    /// </summary>
    internal class MdiWaitForm : WaitForm
    {
        public MdiWaitForm()
        {
            ClientSize = new Size(220, 50);
            Controls.Add(new Label { Text = "Please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
