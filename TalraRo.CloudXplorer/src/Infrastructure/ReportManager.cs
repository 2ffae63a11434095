/*
 * Shows a single report window and restores its last position and size. ShowUI creates a new
 * ReportForm when none is showing, or brings the open one forward; HideUI records location and
 * size, disposes the form and has the ribbon refresh the report button.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.UI;
using TalraRo.CloudXplorer.UI.Ribbon;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Infrastructure
{
    [Export]
    internal class ReportManager
    {
        public bool Showing { get; private set; }

        public Form Form { get; private set; }

        public Size? LastKnownSize { get; private set; }

        public Point? LastKnownLocation { get; private set; }

        public void ShowUI()
        {
            if (!Showing)
            {
                // A fresh form is needed each time because HideUI disposes the previous one.
                this.Form = new ReportForm();
                if (LastKnownLocation != null)
                {
                    this.Form.Location = LastKnownLocation.Value;
                    // Manual start position makes the form use the set Location instead of default
                    // placement.
                    this.Form.StartPosition = FormStartPosition.Manual;
                }
                if (LastKnownSize != null)
                {
                    this.Form.Size = LastKnownSize.Value;
                    this.Form.StartPosition = FormStartPosition.Manual;
                }
                this.Form.Show(ApplicationHelper.Owner);
                this.Showing = true;
            }
            else
            {
                if (this.Form != null)
                {
                    this.Form.BringToFront();
                    Form.Activate();
                }
            }
        }

        public void HideUI()
        {
            if (Showing)
            {
                this.Showing = false;
                // Location and size are read before Dispose, while the form still exists.
                LastKnownLocation = this.Form.Location;
                LastKnownSize = this.Form.Size;
                this.Form.Dispose();
                this.Form = null;
                IoC.Resolve<RibbonManager>().UpdateUI(RibbonCommandKind.cmdButtonReport);
            }
        }
    }
}
