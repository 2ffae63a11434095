using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;

namespace TalraRo.TableXplorer.Common.UI
{
    /// <summary>
    /// Base of the main window and the table forms: a ribbon form scaled by the screen's DPI.
    /// </summary>
    public class DpiAwareRibbonForm : RibbonForm
    {
        public DpiAwareRibbonForm()
        {
            AutoScaleMode = AutoScaleMode.Dpi;
        }
    }
}
