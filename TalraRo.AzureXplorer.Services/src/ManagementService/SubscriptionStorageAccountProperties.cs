using System.Reflection;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Stores storage account properties of a subscription.
    /// </summary>
    [Obfuscation(Feature = "properties renaming")]
    public class SubscriptionStorageAccountProperties
    {
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the affinity group.
        /// </summary>
        /// <value>The affinity group.</value>
        public string AffinityGroup { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>The location.</value>
        public string Location { get; set; }

        /// <summary>
        /// Like the other properties, Label is a plain settable string with no validation, so null
        /// is allowed and stays null.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionStorageAccountProperties"/> class.
        /// </summary>
        public SubscriptionStorageAccountProperties()
        {
        }
    }
}
