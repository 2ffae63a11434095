/*
 * A ribbon sort button for sorting by size. Beyond the Kind and SortType.BySize values it returns,
 * all behavior is inherited from RibbonSortByCommand.
 */
using TalraRo.CloudXplorer.Infrastructure;
using RibbonLib.Controls;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    class RibbonSortBySizeCommand : RibbonSortByCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonSortBySize;
            }
        }

        public override SortType SortType
        {
            get
            {
                return SortType.BySize;
            }
        }
    }
}
