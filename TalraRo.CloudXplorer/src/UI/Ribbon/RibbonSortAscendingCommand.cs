/*
 * Sort-direction toggle that selects ascending order by returning false for SortDescending. Its
 * button is checked whenever the list is not sorted descending, and all other behavior comes from
 * RibbonSortDirectionCommand.
 */
namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonSortAscendingCommand Class

    internal class RibbonSortAscendingCommand : RibbonSortDirectionCommand
    {
        # region RibbonSortAscendingCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonSortAscending; }
        }

        public override bool SortDescending
        {
            get { return false; }
        }

        # endregion
    }

    # endregion

    # endregion
}
