/*
 * Steps one entry forward in the navigation history and selects that item in the tree. It is
 * enabled only while the history journal reports a later entry.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class GoForwardCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            return IoC.Resolve<HistoryJournal>().CanForward;
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            ICloudItem item = IoC.Resolve<HistoryJournal>().Forward(1);

            // A null history entry leaves the tree selection unchanged.
            if (item != null)
            {
                IoC.Resolve<HierarchyManager>().SelectedItem = item;
            }
        }
    }
}
