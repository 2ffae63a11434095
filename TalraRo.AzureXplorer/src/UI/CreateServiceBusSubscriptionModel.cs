/*
 * Carries the inputs of a subscription-creation dialog: the namespace properties and topic fixed
 * at construction, and a Subscription description left settable for the dialog to fill in.
 */
using System.Reflection;
using Microsoft.ServiceBus.Messaging;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature="properties renaming")]
    internal class CreateServiceBusSubscriptionModel
    {
        public IServiceNamespaceProperties ServiceBusProperties { get; private set; }
        public TopicDescription Topic { get; private set; }
        public SubscriptionDescription Subscription { get; set; }

        public CreateServiceBusSubscriptionModel(IServiceNamespaceProperties props, TopicDescription topic)
        {
            this.ServiceBusProperties = props;
            this.Topic = topic;
        }
    }
}
