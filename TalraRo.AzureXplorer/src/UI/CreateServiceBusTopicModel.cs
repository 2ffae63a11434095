/*
 * Holds the data for creating a Service Bus topic; the namespace properties are fixed at
 * construction, while Topic stays null until assigned.
 */
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;

namespace TalraRo.AzureXplorer.UI
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    internal class CreateServiceBusTopicModel
    {
        public IServiceNamespaceProperties ServiceBusProperties { get; private set; }

        public TopicDescription Topic { get; set; }

        public CreateServiceBusTopicModel(IServiceNamespaceProperties props)
        {
            ServiceBusProperties = props;
        }
    }
}
