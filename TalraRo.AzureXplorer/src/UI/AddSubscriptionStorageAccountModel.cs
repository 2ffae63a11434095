/*
 * Holds the inputs and choices for adding a storage account to a subscription: the subscription,
 * the affinity groups and locations offered, and the name, description and affinity group or
 * location picked. The subscription and the two lists are fixed when the model is created, and the
 * lists start empty.
 */
using System.Collections.Generic;
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class AddSubscriptionStorageAccountModel
    {
        public ISubscriptionProperties Subscription { get; private set; }

        public SubscriptionStorageAccount StorageAccount { get; set; }

        public List<AffinityGroup> AffinityGroups { get; private set; }

        public List<Location> Locations { get; private set; }

        public string AccountName { get; set; }

        public string AccountDescription { get; set; }

        public AffinityGroup SelectedAffinityGroup { get; set; }

        public Location SelectedLocation { get; set; }

        public AddSubscriptionStorageAccountModel(ISubscriptionProperties subscription)
        {
            Subscription = subscription;

            // Both lists are created here so callers can fill them without checking for null.
            AffinityGroups = new List<AffinityGroup>();
            Locations = new List<Location>();
        }
    }
}
