/*
 * User control with a single refresh button whose click is forwarded to the DeploymentTemplateUI
 * given at construction; the panel keeps no other state.
 */
namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.Windows.Forms;
    using VSXtra.Shell;

    internal partial class DefaultCommandPanel : UserControl
    {
        private DeploymentTemplateUI UI;

        public DefaultCommandPanel(DeploymentTemplateUI ui)
        {
            this.InitializeComponent();
            this.UI = ui;
            // Uses the shell font when GetShellFont returns one, and otherwise falls back to the
            // system icon-title font.
            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        #region Events

        private void refreshButton_Click(object sender, EventArgs e)
        {
            this.UI.RefreshDeployment();
        }

        #endregion
    }
}
