/*
 * Provides the tool window pane that shows one hosted service of a subscription. Init sets the
 * window caption, then hands the subscription and service to the hosted UI control and has it load
 * its data. SetInfo answers the status bar callback by clearing the status bar.
 */
namespace TalraRo.AzureXplorer
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Helpers;
    using TalraRo.AzureXplorer.Services.ManagementService;
    using Microsoft.VisualStudio.Shell.Interop;
    using VSXtra.Windows;

    [Guid("153759E7-4EF0-4558-ABAB-CCA874D61591")]
    [BitmapResourceId(10003, BitmapResource.IconIndex.ToolWindow)]
    public sealed class HostedServiceToolWindow : ToolWindowPane<AzureXplorerPackage, HostedServiceUIControl>, IVsStatusbarUser
    {
        public void Init(ISubscriptionProperties subscription, HostedService hostedService)
        {
            // The caption falls back to the subscription ID when the subscription has no display
            // name.
            this.Caption = string.Format(CultureInfo.InvariantCulture,
                                         Resources.HostedServiceToolWindowTitle, subscription.DisplayName ?? subscription.SubscriptionId, hostedService.Name);

            this.UIControl.Init(this, subscription, hostedService);
            // The control must be given the subscription and service before it can refresh.
            this.UIControl.RefreshData();
        }

        public int SetInfo()
        {
            StatusBarHelper.Clear();
            // Returns 0, the COM S_OK result.
            return 0;
        }
    }
}
