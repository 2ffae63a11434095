/*
 * Expands the current folder's tree node, but only when the tree has focus and the node is
 * collapsed and has children.
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class ExpandNodeCommand : CommandBase
    {
        #region CanExecute

        public override bool CanExecute(CommandState state)
        {
            HierarchyManager hierarchyManager = IoC.Resolve<HierarchyManager>();

            if (hierarchyManager.TreeView.Focused && state != null)
            {
                TreeNode node = hierarchyManager.FindNode(state.Parent, true);
                // A missing node, one already expanded, or one with no child nodes disables the
                // command.
                return node != null && !node.IsExpanded && node.Nodes.Count > 0;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Execute

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state) || state == null) return;

            TreeNode node = IoC.Resolve<HierarchyManager>().FindNode(state.Parent, false);
            if (node != null)
            {
                node.Expand();
            }
        }

        #endregion
    }
}
