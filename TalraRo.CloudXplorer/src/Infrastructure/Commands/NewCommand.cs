/*
 * Enables a combined "new" action whenever either the new-container or the new-folder command
 * could run, asking both commands resolved from IoC.
 */
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class NewCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            return IoC.Resolve<NewContainerCommand>().CanExecute(state) || IoC.Resolve<NewFolderCommand>().CanExecute(state);
        }
    }
}
