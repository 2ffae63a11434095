/*
 * Grouping node with a fixed resource caption that the tree expands by default.
 */
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("Servers")]
    public sealed class StorageServicesNode : AzureHierarchyNode
    {
        public StorageServicesNode(AzureHierarchyManager manager)
            : base(manager, Resources.StorageServices)
        {
            ExpandByDefault = true;
        }
    }
}
