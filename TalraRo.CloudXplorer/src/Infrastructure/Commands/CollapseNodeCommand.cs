/*
 * Collapses the expanded tree node that matches the command state's parent. The command is enabled
 * only while the tree view has focus.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class CollapseNodeCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (IoC.Resolve<HierarchyManager>().TreeView.Focused && state != null)
            {
                // CanExecute and Execute look up the node differently: CanExecute passes true and
                // Execute passes false as the second argument to FindNode.
                var node = IoC.Resolve<HierarchyManager>().FindNode(state.Parent, true);
                return node != null && node.IsExpanded;
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            // Execute checks again for null state and a null node, because the node is looked up a
            // second time.
            if (CanExecute(state) && state != null)
            {
                var node = IoC.Resolve<HierarchyManager>().FindNode(state.Parent, false);
                if (node != null)
                    node.Collapse();
            }
        }
    }
}
