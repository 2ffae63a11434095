/*
 * Sort-method toggle with SortAlphabetically false; checking, execution and ribbon sync come from
 * RibbonSortMethodCommand.
 */
namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonSortNaturalMethodCommand : RibbonSortMethodCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonSortNaturalMethod; }
        }

        public override bool SortAlphabetically
        {
            get { return false; }
        }
    }
}
