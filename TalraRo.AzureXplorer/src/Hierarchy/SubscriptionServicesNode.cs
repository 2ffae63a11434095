/*
 * Fixed tree node, captioned from resources, that groups a subscription's services and starts out
 * expanded.
 */
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyBitmap("Subscriptions")]
    public sealed class SubscriptionServicesNode : AzureHierarchyNode
    {
        #region ctor

        public SubscriptionServicesNode(AzureHierarchyManager manager)
            : base(manager, Resources.SubscriptionServices)
        {
            this.ExpandByDefault = true;
        }

        #endregion
    }
}
