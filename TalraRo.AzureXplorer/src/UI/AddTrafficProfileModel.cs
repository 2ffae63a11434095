/*
 * State for the add-traffic-profile form. The subscription is fixed at construction through a
 * private setter, while the profile, name and domain name are filled in as the user edits.
 */
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class AddTrafficProfileModel
    {
        public ISubscriptionProperties Subscription
        {
            get;
            private set;
        }

        public TrafficProfile TrafficProfile
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string DomainName
        {
            get;
            set;
        }

        public AddTrafficProfileModel(ISubscriptionProperties subscription)
        {
            Subscription = subscription;
        }
    }
}
