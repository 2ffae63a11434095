/*
 * User control showing one role instance as a two-line label and a status light picked from the
 * instance status.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using VSXtra.Shell;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class RoleInstanceTemplate : UserControl
    {
        public RoleInstanceTemplate()
        {
            this.InitializeComponent();
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        /// <summary>
        /// Write-only: assigning an instance refreshes both controls, and the instance itself is
        /// not kept.
        /// </summary>
        public RoleInstance RoleInstance
        {
            set
            {
                // The text is "Name (Status)", a line break, then "OS: system - size"; an instance
                // named Web_0 in the Started state reads "Web_0 (Started)" on its first line.
                this.instanceLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0} ({1}){2}OS: {3} - {4}",
                                                                         value.Name,
                                                                         value.Status,
                                                                         "\r\n",
                                                                         value.OperatingSystem,
                                                                         value.Size);

                // Started and ReadyRole show green, Busy, Stopping and StoppedVM show red, and any
                // other status shows yellow.
                switch (value.Status)
                {
                    case RoleInstanceStatus.Started:
                    case RoleInstanceStatus.ReadyRole:
                        this.pictureBox.Image = Resources.Green;
                        break;
                    case RoleInstanceStatus.Busy:
                    case RoleInstanceStatus.Stopping:
                    case RoleInstanceStatus.StoppedVM:
                        this.pictureBox.Image = Resources.Red;
                        break;
                    default:
                        this.pictureBox.Image = Resources.Yellow;
                        break;
                }
            }
        }
    }
}
