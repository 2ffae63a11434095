/*
 * Steps one entry back in the navigation history and selects that item in the hierarchy.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonGoBackCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonBack; }
        }

        public override bool CanExecute()
        {
            return IoC.Resolve<HistoryJournal>().CanBack;
        }

        public override void Execute()
        {
            // A null result leaves the current selection unchanged.
            var item = IoC.Resolve<HistoryJournal>().Back(1);
            if (item != null)
            {
                IoC.Resolve<HierarchyManager>().SelectedItem = item;
            }
        }
    }
}
