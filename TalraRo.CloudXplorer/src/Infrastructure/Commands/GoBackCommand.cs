/*
 * Steps one entry back in the navigation history and selects that item in the tree. It is enabled
 * only while the history journal reports an earlier entry.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class GoBackCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            return IoC.Resolve<HistoryJournal>().CanBack;
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            ICloudItem item = IoC.Resolve<HistoryJournal>().Back(1);

            // A null history entry leaves the tree selection unchanged.
            if (item != null)
            {
                IoC.Resolve<HierarchyManager>().SelectedItem = item;
            }
        }
    }
}
