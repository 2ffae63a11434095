using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer
{
    /// <summary>
    /// The hosted service shown by the hosted service tool window and its subscription.
    /// </summary>
    internal class HostedServiceToolWindowModel
    {
        public HostedServiceToolWindowModel(ISubscriptionProperties subscription, HostedService hostedService)
        {
            this.Subscription = subscription;
            this.HostedService = hostedService;
        }

        public ISubscriptionProperties Subscription { get; private set; }

        public HostedService HostedService { get; private set; }
    }
}
