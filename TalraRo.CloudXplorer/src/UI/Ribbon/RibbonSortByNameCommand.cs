/*
 * Sort-key toggle that sorts by SortType.ByName. Its checked state, execution and ribbon refresh
 * all come from RibbonSortByCommand.
 */
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonSortByNameCommand Class

    internal class RibbonSortByNameCommand : RibbonSortByCommand
    {
        # region RibbonSortByNameCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonSortByName; }
        }

        public override SortType SortType
        {
            get { return SortType.ByName; }
        }

        # endregion
    }

    # endregion

    # endregion
}
