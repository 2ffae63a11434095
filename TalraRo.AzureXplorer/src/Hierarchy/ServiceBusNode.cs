/*
 * Tree node for the Service Bus section, labelled from resources and shown expanded when first
 * displayed.
 */
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyBitmap("ServiceBusImage")]
    public sealed class ServiceBusNode:AzureHierarchyNode
    {
        public ServiceBusNode(AzureHierarchyManager manager):base(manager,Resources.ServiceBus)
        {
            ExpandByDefault = true;
        }
    }
}
