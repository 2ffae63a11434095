/*
 * Defines the menu item contract: derived classes decide visibility, enablement and execution for
 * a CommandState, and the parameterless overloads call them with a null state.
 */
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.Common.Commands
{
    public abstract class MenuItemCommandBase
    {
        public virtual bool Default { get; set; }

        public virtual bool RadioCheck { get; set; }

        public virtual string Text { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Always false unless a derived class overrides it.
        /// </summary>
        public virtual bool Checked
        {
            get
        {
            return false;
        }
        }

        public abstract bool IsVisible(CommandState state);

        public abstract bool IsEnabled(CommandState state);

        public bool IsVisible()
        {
            return IsVisible(null);
        }

        public bool IsEnabled()
        {
            return IsEnabled(null);
        }

        public abstract void Execute(CommandState state);

        public void Execute()
        {
            Execute(null);
        }

        public virtual Task ExecuteAsync(CommandState state)
        {
            Execute(state);
            // Execute has already run synchronously; Task.WhenAll with no tasks returns an already
            // completed task.
            return Task.WhenAll();
        }
    }
}
