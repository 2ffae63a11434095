/*
 * Opens the first selected item, or the current folder when no list is given. Mount points are
 * navigated to by selecting them in the tree, and anything else goes through the inherited
 * OpenCommand behavior.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class NavigateCommand : OpenCommand
    {
        public override bool CanExecute(CommandState state)
        {
            // A null list is allowed because the parent is used instead. Only an empty array
            // disables the command.
            return state.Items == null || state.Items.Length > 0;
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            if (!CanExecute(state)) return;

            // With several items selected, only the first is opened.
            ICloudItem item = state.Items == null ? state.Parent : state.Items.FirstOrDefault();

            if (item != null)
            {
                if (item is IMountPoint)
                {
                    IoC.Resolve<HierarchyManager>().SelectedItem = item;
                }
                else
                {
                    await base.ExecuteAsync(state);
                }
            }
        }
    }
}
