using System;
using System.Data.Services;
using System.Data.Services.Client;
using System.Reflection;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Represents a subscription location.
    /// </summary>
    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class Location
    {
        /// <summary>
        /// Creates a new instance of the <see cref="Location"/> class.
        /// </summary>
        /// <param name="subscription">A subscription. The class will keep a strong reference to the subscription.</param>
        /// <param name="name">The name of this location. The <see cref="Name"/> property will be set to this value.</param>
        public Location(TalraRo.AzureXplorer.Common.ISubscriptionProperties subscription, string name)
        {
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            // An empty name is rejected too, and it is reported with ArgumentNullException.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            Name = name;

            // The subscription is kept but not exposed, because the property is private.
            Subscription = subscription;
        }

        private TalraRo.AzureXplorer.Common.ISubscriptionProperties Subscription { get; set; }

        /// <summary>
        /// Gets the name of this location.
        /// </summary>
        public string Name { get; private set; }
    }
}
