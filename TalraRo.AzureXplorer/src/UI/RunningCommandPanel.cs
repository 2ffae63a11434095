/*
 * Provides a panel of deployment command buttons. Each click forwards to one DeploymentTemplateUI
 * method, with no checks or arguments of its own. The handlers call the stored UI directly, so it
 * must be non-null before any click. Update shows either the upgrade button or the rollback
 * button, depending on the deployment.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class RunningCommandPanel : System.Windows.Forms.UserControl
    {
        public RunningCommandPanel(DeploymentTemplateUI ui)
        {
            this.InitializeComponent();
            this.UI = ui;

            // This is set after InitializeComponent, so it overrides any font applied from
            // resources. A null shell font falls back to the system icon title font.
            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        private void refreshButton_Click(object sender, System.EventArgs e)
        {
            this.UI.RefreshDeployment();
        }

        private void suspendButton_Click(object sender, System.EventArgs e)
        {
            this.UI.SuspendDeployment();
        }

        private void upgradeButton_Click(object sender, System.EventArgs e)
        {
            this.UI.UpgradeDeployment();
        }

        private void configureButton_Click(object sender, System.EventArgs e)
        {
            this.UI.ConfigureDeployment();
        }

        private void deleteButton_Click(object sender, System.EventArgs e)
        {
            // The delete button runs the combined suspend-and-delete action, not a plain delete.
            this.UI.SuspendAndDeleteDeployment();
        }

        private void rebootButton_Click(object sender, System.EventArgs e)
        {
            this.UI.RebootRoleInstance();
        }

        private void reimageButton_Click(object sender, System.EventArgs e)
        {
            this.UI.ReimageRoleInstance();
        }

        private void rdpButton_Click(object sender, System.EventArgs e)
        {
            this.UI.RemoteDesktop();
        }

        private void diagnosticsButton_Click(object sender, System.EventArgs e)
        {
            this.UI.Diagnostics();
        }

        private void logViewerButton_Click(object sender, System.EventArgs e)
        {
            this.UI.LogViewer();
        }

        void rollbackButton_Click(object sender, System.EventArgs e)
        {
            this.UI.RollbackDeployment();
        }

        public void Update(TalraRo.AzureXplorer.Services.ManagementService.Deployment deployment)
        {
            // Exactly one of the two buttons stays visible: rollback when the deployment allows
            // it, and upgrade otherwise. A null deployment throws.
            this.upgradeButton.Visible = !deployment.RollbackAllowed;
            this.rollbackButton.Visible = deployment.RollbackAllowed;
        }
    }
}
