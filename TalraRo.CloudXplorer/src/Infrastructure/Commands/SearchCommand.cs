/*
 * Opens the search UI through the search manager. The command is always enabled, and a wait cursor
 * shows while the UI opens.
 */
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class SearchCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            return true;
        }

        public override void Execute(CommandState state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                IoC.Resolve<SearchManager>().ShowUI();
            }
            finally
            {
                // The cursor is restored even if ShowUI throws.
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
