/*
 * A row of deployment buttons whose click handlers each forward to one method of the
 * DeploymentTemplateUI passed to the constructor: refresh, resume, delete, configure, upgrade or
 * rollback. Update decides which of upgrade and rollback is shown, using the deployment's
 * RollbackAllowed flag. Until Update is called, both buttons keep the visibility set in the
 * designer resources.
 */
namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Services.ManagementService;
    using VSXtra.Shell;

    internal partial class SuspendedCommandPanel : UserControl, ICommandContainer
    {
        private DeploymentTemplateUI UI;

        public SuspendedCommandPanel(DeploymentTemplateUI ui)
        {
            InitializeComponent();
            this.UI = ui;
            // Uses the shell's font, falling back to the system icon title font when the shell
            // returns none.
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            this.UI.RefreshDeployment();
        }

        private void resumeButton_Click(object sender, EventArgs e)
        {
            this.UI.ResumeDeployment();
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            this.UI.DeleteDeployment();
        }

        private void upgradeButton_Click(object sender, EventArgs e)
        {
            this.UI.UpgradeDeployment();
        }

        private void configureButton_Click(object sender, EventArgs e)
        {
            this.UI.ConfigureDeployment();
        }

        private void rollbackButton_Click(object sender, EventArgs e)
        {
            this.UI.RollbackDeployment();
        }

        public void Update(Deployment deployment)
        {
            // Exactly one of the two buttons is visible afterwards: rollback when RollbackAllowed
            // is true, upgrade when it is false.
            this.upgradeButton.Visible = !deployment.RollbackAllowed;
            this.rollbackButton.Visible = deployment.RollbackAllowed;
        }
    }
}
