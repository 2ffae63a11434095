/*
 * Carries the namespace properties, topic and subscription given at construction, plus the Rule
 * that the creating code sets later; only Rule is settable.
 */
using System.Reflection;
using Microsoft.ServiceBus.Messaging;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class CreateServiceBusRuleModel
    {
        public IServiceNamespaceProperties ServiceBusProperties { get; private set; }
        public TopicDescription Topic { get; private set; }
        public SubscriptionDescription Subscription { get; private set; }
        public RuleDescription Rule { get; set; }

        public CreateServiceBusRuleModel(IServiceNamespaceProperties props, TopicDescription topic, SubscriptionDescription subscription)
        {
            ServiceBusProperties = props;
            Topic = topic;
            Subscription = subscription;
        }
    }
}
