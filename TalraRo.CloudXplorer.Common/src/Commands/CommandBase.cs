/*
 * Base for commands that take an optional CommandState. By default every command can run, and the
 * parameterless overloads pass a null state to the virtual ones.
 */
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.Common.Commands
{
	public abstract class CommandBase
	{
        public object Tag { get; set; }

        public virtual bool CanExecute(CommandState state)
        {
            return true;
        }

        public virtual void Execute(CommandState state)
        {
        }

        public virtual Task ExecuteAsync(CommandState state)
        {
            Execute(state);
            // Execute has already finished here, and Task.WhenAll with no tasks returns an
            // already-completed task.
            return Task.WhenAll();
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        public void Execute()
        {
            Execute(null);
        }
	}
}
