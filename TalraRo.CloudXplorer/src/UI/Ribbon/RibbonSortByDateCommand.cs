/*
 * Sort-key toggle that sorts by SortType.ByDate. Its checked state, execution and ribbon refresh
 * all come from RibbonSortByCommand.
 */
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonSortByDateCommand Class

    internal class RibbonSortByDateCommand : RibbonSortByCommand
    {
        # region RibbonSortByDateCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonSortByDateModified; }
        }

        public override SortType SortType
        {
            get { return SortType.ByDate; }
        }

        # endregion
    }

    # endregion

    # endregion
}
