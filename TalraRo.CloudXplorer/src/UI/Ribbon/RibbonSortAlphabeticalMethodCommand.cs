/*
 * Sort-method toggle with SortAlphabetically true; checking, execution and ribbon sync come from
 * RibbonSortMethodCommand.
 */
namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonSortAlphabeticalMethodCommand : RibbonSortMethodCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonSortAlphabeticalMethod; }
        }

        public override bool SortAlphabetically
        {
            get { return true; }
        }
    }
}
