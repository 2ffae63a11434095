using System.Reflection;
using Microsoft.ServiceBus.Messaging;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class CreateServiceBusQueueModel
    {
        public IServiceNamespaceProperties ServiceBusProperties { get; private set; }

        /// <summary>
        /// The created queue; null until creation succeeds.
        /// </summary>
        public QueueDescription Queue { get; set; }

        public CreateServiceBusQueueModel(IServiceNamespaceProperties props)
        {
            ServiceBusProperties = props;
        }
    }
}
