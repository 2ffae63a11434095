/*
 * Steps one entry forward in the navigation history and selects that item in the hierarchy tree.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonGoForwardCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonForward; }
        }

        public override bool CanExecute()
        {
            return IoC.Resolve<HistoryJournal>().CanForward;
        }

        public override void Execute()
        {
            // Moves one entry; a null result leaves the selection as it is.
            var item = IoC.Resolve<HistoryJournal>().Forward(1);
            if (item != null)
            {
                IoC.Resolve<HierarchyManager>().SelectedItem = item;
            }
        }
    }
}
