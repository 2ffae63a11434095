using System;
using Microsoft.VisualStudio;
using TalraRo.AzureXplorer.Common;
using TalraRo.Licensing.Helpers;
using VSXtra.Commands;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    /// <summary>
    /// Builds the tree for one subscription: a root with the storage accounts, hosted services,
    /// SQL servers, affinity groups and traffic profiles folders.
    /// </summary>
    public sealed class SubscriptionHierarchyManager : HierarchyManager<AzureXplorerPackage>
    {
        public SubscriptionHierarchyManager(ISubscriptionProperties subscription)
        {
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }
            Subscription = subscription;
        }

        public ISubscriptionProperties Subscription { get; internal set; }

        protected override HierarchyNode CreateHierarchyRoot()
        {
            return new SubscriptionRootNode(this, Subscription);
        }

        protected override void InitializeHierarchyRoot(HierarchyNode root)
        {
            if (!LicenseHelper.HasValidLicense())
            {
                root.AddChild(new ExpiredNode(this));
                return;
            }

            Type[] nodeTypes =
                {
                    typeof(SubscriptionStorageAccountsNode), typeof(HostedServicesNode), typeof(SqlServersNode),
                    typeof(AffinityGroupsNode), typeof(TrafficProfilesNode)
                };
            foreach (var nodeType in nodeTypes)
            {
                var node = (HierarchyNode)Activator.CreateInstance(nodeType, this);
                node.AddChild(new NotLoadedNode(this));
                root.AddChild(node);
            }
        }

        [HierarchyCommandId((uint)CommandIds.DoubleClickCommand)]
        [HierarchyCommandId((uint)CommandIds.DirectoryDoubleClickCommand)]
        [CommandExecMethod]
        private static void DoubleClick(HierarchyCommandContext context)
        {
            var node = context.Node as AzureHierarchyNode;
            if (node != null)
            {
                node.OnDoubleClick();
                context.SetReturnStatus(VSConstants.S_OK);
            }
            else
            {
                context.SetReturnStatus(unchecked((int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED));
            }
        }
    }
}
