/*
 * Menu item bound to the expand-node command and marked hideable. Its visibility also checks the
 * collapse-node command, which it resolves from the container.
 */
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Infrastructure.Commands;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.Infrastructure.Menus
{
    internal class ExpandMenuItemCommand : MenuItemCommand<ExpandNodeCommand>
    {
        public ExpandMenuItemCommand()
        {
            CanHide = true;
        }

        public override bool IsVisible(CommandState state)
        {
            // Returns false only when expanding is disabled and collapsing can run on the same
            // state.
            return IsEnabled(state) || !IoC.Resolve<CollapseNodeCommand>().CanExecute(state);
        }
    }
}
