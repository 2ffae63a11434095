/*
 * Wraps the subscription settings a dialog edits, putting a new default SubscriptionProperties in
 * place of null so that Subscription is never null.
 */
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.UI
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    class SubscriptionPropertiesModel
    {
        public ISubscriptionProperties Subscription { get; private set; }

        public SubscriptionPropertiesModel(ISubscriptionProperties subscription)
        {
            if (subscription == null)
                subscription = new SubscriptionProperties();

            this.Subscription = subscription;
        }
    }
}
