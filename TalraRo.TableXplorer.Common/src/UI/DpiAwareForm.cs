using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace TalraRo.TableXplorer.Common.UI
{
    /// <summary>
    /// Base of the dialogs: scaled by the screen's DPI.
    /// </summary>
    public class DpiAwareForm : XtraForm
    {
        public DpiAwareForm()
        {
            AutoScaleMode = AutoScaleMode.Dpi;
        }
    }
}
