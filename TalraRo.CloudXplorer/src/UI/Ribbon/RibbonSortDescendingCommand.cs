/*
 * Sort-direction toggle that selects descending order by returning true for SortDescending. Its
 * button is checked whenever the list is sorted descending.
 */
namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonSortDescendingCommand Class

    internal class RibbonSortDescendingCommand : RibbonSortDirectionCommand
    {
        # region RibbonSortDescendingCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonSortDescending; }
        }

        public override bool SortDescending
        {
            get { return true; }
        }

        # endregion
    }

    # endregion

    # endregion
}
