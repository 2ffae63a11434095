/*
 * Holds the data for adding a hosted service under a subscription: the subscription it was created
 * with, the affinity groups and locations to choose from, and the name, label, description, URL
 * and selections the user enters.
 */
using System.Collections.Generic;
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class AddHostedServiceModel
    {
        #region Properties

        public ISubscriptionProperties Subscription { get; private set; }

        public HostedService HostedService { get; set; }

        public List<AffinityGroup> AffinityGroups { get; private set; }

        public List<Location> Locations { get; private set; }

        public string ServiceName { get; set; }

        public string ServiceLabel { get; set; }

        public string ServiceDescription { get; set; }

        public string ServiceUrl { get; set; }

        public AffinityGroup SelectedAffinityGroup { get; set; }

        public Location SelectedLocation { get; set; }

        #endregion

        #region Constructors

        public AddHostedServiceModel(ISubscriptionProperties subscription)
        {
            Subscription = subscription;
            // Both lists start empty rather than null, and their setters are private, so callers
            // can only fill these lists and never replace them.
            AffinityGroups = new List<AffinityGroup>();
            Locations = new List<Location>();
        }

        #endregion
    }
}
