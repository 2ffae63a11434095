/*
 * Shows a hosted service's production and staging deployments side by side, with a swap button
 * between them. Init must run before use. It stores the tool window, creates the controller and
 * initializes both deployment panels with the same subscription and service. It also ties the swap
 * button's visibility to the staging deployment's status. RefreshData reloads both panels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;
using TalraRo.AzureXplorer.UI;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer {
	public partial class HostedServiceUIControl : UserControl {

		HostedServiceToolWindow ToolWindow { get; set; }
		HostedServiceToolWindowController Controller { get; set; }

		public HostedServiceUIControl() {
			InitializeComponent();
			// Uses the Visual Studio shell font when one is returned, otherwise the system
			// icon-title font.
			this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
		}

		internal void Init(HostedServiceToolWindow toolwindow, ISubscriptionProperties subscription, HostedService hostedService) {
			ToolWindow = toolwindow;
			Controller = new HostedServiceToolWindowController(subscription, hostedService);
			productionDeployment.Init(subscription, hostedService);
			stagingDeployment.Init(subscription, hostedService);
			// The swap button is visible only while the staging deployment is Suspended or
			// Running. Any other status hides it.
			stagingDeployment.DeploymentStatusChanged += (sender, e) => {
				swapButton.Visible = e.Status == DeploymentStatus.Suspended || e.Status == DeploymentStatus.Running;
			};
		}

		internal void RefreshData() {
			productionDeployment.RefreshDeployment();
			stagingDeployment.RefreshDeployment();
		}

		void swapButton_Click(object sender, EventArgs e) {
			// A swap is refused while either panel is busy, before the user is asked to confirm.
			// After a Yes, staging swaps with production.
			if(productionDeployment.IsBusy || stagingDeployment.IsBusy) {
				VsMessageBox.Show(Resources.CannotSwapDeployment, null, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			if(VsMessageBox.Show(Resources.SureToSwapDeployments, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			stagingDeployment.SwapDeployment(productionDeployment);
		}
	}
}
