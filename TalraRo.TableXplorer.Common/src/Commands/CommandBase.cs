namespace TalraRo.TableXplorer.Common.Commands
{
    /// <summary>
    /// A command bound to ribbon items, popup-menu items or keys. The state is what the command
    /// manager hands on (null for the main window's commands).
    /// </summary>
    public abstract class CommandBase
    {
        public virtual bool IsEnabled(object state)
        {
            return true;
        }

        public virtual bool IsVisible(object state)
        {
            return true;
        }

        public virtual bool IsChecked(object state)
        {
            return false;
        }

        public abstract void Execute(object state);
    }
}
