/*
 * A ribbon sort button for sorting by type. Beyond the Kind and SortType.ByType values it returns,
 * all behavior is inherited from RibbonSortByCommand.
 */
using TalraRo.CloudXplorer.Infrastructure;
using RibbonLib.Controls;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    class RibbonSortByTypeCommand : RibbonSortByCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonSortByType;
            }
        }

        public override SortType SortType
        {
            get
            {
                return SortType.ByType;
            }
        }
    }
}
