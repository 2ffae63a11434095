/*
 * A tree list node that hands populating and refreshing its children to the
 * StorageAccountHierarchyManager kept in the owning TreeList's Tag.
 */
using System.Collections.Generic;
using DevExpress.XtraTreeList.Nodes;

namespace TalraRo.TableXplorer.Hierarchy
{
    internal class StorageAccountTreeListNode: CustomTreeListNode
    {
        public StorageAccountTreeListNode(int id, TreeListNodes owner, TreeNodeData data)
            : base(id, owner, data)
        {
        }

        protected override void PopulateNode(IEnumerable<TreeNodeData> nodes)
        {
            // The Tag must already hold that manager; anything else makes the cast or the call
            // below throw.
            var hierarchyManager = (StorageAccountHierarchyManager)TreeList.Tag;
            hierarchyManager.AddNodes(this, nodes);
        }

        protected override void RefreshNode(IEnumerable<TreeNodeData> nodes)
        {
            var hierarchyManager = (StorageAccountHierarchyManager)TreeList.Tag;
            hierarchyManager.RefreshNodes(this, nodes);
        }
    }
}
