/*
 * Holds the model for one hosted service's tool window; the constructor builds it once from the
 * subscription and the service, and outside code can't replace it.
 */
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer
{
    internal class HostedServiceToolWindowController
    {
        public HostedServiceToolWindowModel Model { get; private set; }

        public HostedServiceToolWindowController(ISubscriptionProperties subscription, HostedService hostedService)
        {
            this.Model = new HostedServiceToolWindowModel(subscription, hostedService);
        }
    }
}
