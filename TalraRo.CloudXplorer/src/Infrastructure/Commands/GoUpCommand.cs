/*
 * Navigates to the parent of the current folder by selecting it in the tree.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class GoUpCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            ICloudItem parent = state.Parent;
            // Disabled when there is no current folder or when it is a root, whose GetParent
            // returns null.
            return parent != null && (parent.GetParent() != null);
        }

        public override void Execute(CommandState state)
        {
            ICloudItem parent = state.Parent;
            if (parent != null)
            {
                ICloudItem item = parent.GetParent();
                IoC.Resolve<HierarchyManager>().SelectedItem = item;
            }
        }
    }
}
