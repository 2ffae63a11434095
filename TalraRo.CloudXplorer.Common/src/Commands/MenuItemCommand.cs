/*
 * Adapts a command type to a menu item by creating a new T, given this item's Tag, for every
 * enable check and every execution, so no command instance outlives a call.
 */
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.Common.Commands
{
    public class MenuItemCommand<T> : MenuItemCommandBase where T : CommandBase, new()
    {
        public bool CanHide { get; set; }

        public override bool IsVisible(CommandState state)
        {
            // Visible unless CanHide is set and the command cannot execute in this state.
            return !CanHide || IsEnabled(state);
        }

        public override bool IsEnabled(CommandState state)
        {
            var commandInstance = new T {Tag = Tag};
            return commandInstance.CanExecute(state);
        }

        public override void Execute(CommandState state)
        {
            var commandInstance = new T { Tag = Tag };
            commandInstance.Execute(state);
        }

        public override Task ExecuteAsync(CommandState state)
        {
            var commandInstance = new T { Tag = Tag };
            return commandInstance.ExecuteAsync(state);
        }
    }
}
