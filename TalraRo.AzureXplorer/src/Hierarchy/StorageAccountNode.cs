/*
 * Declares a hierarchy node carrying caption and "Server" icon attributes, whose constructor only
 * hands the manager to its base class.
 */
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [UseInnerHierarchyCaption]
    [HierarchyIcon("Server")]
    public class StorageAccountNode : AzureHierarchyNode
    {
        public StorageAccountNode(IHierarchyManager manager)
            : base(manager)
        {
        }
    }
}
