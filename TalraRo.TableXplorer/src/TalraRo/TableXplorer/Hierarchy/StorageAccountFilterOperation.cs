/*
 * A tree-list operation that is run per node to filter storage account table nodes. It keeps a
 * node visible when its display text contains the filter, ignoring case. Nodes of other kinds are
 * left as they are.
 */
using DevExpress.XtraTreeList.Nodes.Operations;

namespace TalraRo.TableXplorer.Hierarchy
{
    using System;

    internal class StorageAccountFilterOperation : TreeListOperation
    {
        public StorageAccountFilterOperation(string filter)
        {
            this.m_filter = filter;
        }

        public override void Execute(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            // The cast throws InvalidCastException for any node that is not a CustomTreeListNode.
            var customNode = (CustomTreeListNode)node;
            if (customNode.Is<StorageAccountTableNode>())
            {
                if (string.IsNullOrEmpty(this.m_filter))
                {
                    customNode.Visible = true;
                }
                else
                {
                    var displayText = customNode.GetDisplayText(null);
                    // For example, the filter "log" keeps "AppLogs". A node with empty display
                    // text is hidden whenever a filter is set.
                    customNode.Visible = !string.IsNullOrEmpty(displayText) && (displayText.IndexOf(this.m_filter, StringComparison.CurrentCultureIgnoreCase) >= 0);
                }
            }
        }

        private string m_filter;
    }
}
