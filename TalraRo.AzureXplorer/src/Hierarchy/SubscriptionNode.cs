/*
 * Tree node shown with the subscription bitmap; its constructor passes only the manager, no
 * caption.
 */
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyBitmap("Subscription")]
    [UseInnerHierarchyCaption]
    public sealed class SubscriptionNode : AzureHierarchyNode
    {
        public SubscriptionNode(IHierarchyManager manager)
            : base(manager)
        {
        }
    }
}
