/*
 * Builds the tree for one storage account. CreateHierarchyRoot makes a root node from Connection,
 * and InitializeHierarchyRoot then fills that root with the container, table and queue groups.
 * When LicenseHelper reports no valid license, the root gets a single ExpiredNode instead. The
 * static DoubleClick command handler passes double-clicks on to the clicked node's own
 * OnDoubleClick.
 */
using System;
using VSXtra.Commands;
using VSXtra.Hierarchy;
using TalraRo.Licensing.Helpers;

namespace TalraRo.AzureXplorer.Hierarchy
{
    public sealed class StorageAccountHierarchyManager : HierarchyManager<AzureXplorerPackage>
    {
        public StorageAccountHierarchyManager(IStorageAccountProperties connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            Connection = connection;
        }

        public IStorageAccountProperties Connection { get; internal set; }

        protected override HierarchyNode CreateHierarchyRoot()
        {
            return new StorageAccountRootNode(this, Connection);
        }

        protected override void InitializeHierarchyRoot(HierarchyNode root)
        {
            if (!LicenseHelper.HasValidLicense())
            {
                root.AddChild(new ExpiredNode(this));
                return;
            }

            // Each group type is created by reflection with this manager as its only constructor
            // argument, so every type listed here needs such a constructor. Each group starts with
            // one NotLoadedNode child.
            Type[] nodeTypes = new Type[] { typeof(StorageContainersNode), typeof(StorageTablesNode), typeof(StorageQueuesNode) };
            HierarchyNode node;
            foreach (var nodeType in nodeTypes)
            {
                node = (HierarchyNode)Activator.CreateInstance(nodeType, this);
                node.AddChild(new NotLoadedNode(this));
                root.AddChild(node);
            }
        }

        [HierarchyCommandId(0x02)]
        [HierarchyCommandId(0x03)]
        [CommandExecMethod]
        private static void DoubleClick(HierarchyCommandContext context)
        {
            // Only AzureHierarchyNode nodes handle the command and report status 0. Any other node
            // gets the non-zero status in the else branch.
            var node = context.Node as AzureHierarchyNode;
            if (node != null)
            {
                node.OnDoubleClick();
                context.SetReturnStatus(0);
            }
            else
            {
                context.SetReturnStatus(unchecked((int)0x80040100));
            }
        }
    }
}
