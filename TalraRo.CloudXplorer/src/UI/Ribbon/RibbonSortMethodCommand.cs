/*
 * Base for the two toggle buttons that choose alphabetical or natural sorting; a subclass only
 * fixes SortAlphabetically. A button is checked when ListManager's current mode equals its own.
 * Execute re-sorts with that mode, keeping the current column and direction.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;
using RibbonLib.Controls;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal abstract class RibbonSortMethodCommand : RibbonCommand
    {
        public abstract bool SortAlphabetically { get; }

        public override bool IsChecked
        {
            get { return IoC.Resolve<ListManager>().SortAlphabetically == SortAlphabetically; }
        }

        public override BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            return new RibbonToggleButton(ribbon, (uint)Kind) { BooleanValue = IsChecked };
        }
        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                IoC.Resolve<ListManager>().SortItems(IoC.Resolve<ListManager>().SortIndex, IoC.Resolve<ListManager>().SortDescending, SortAlphabetically, true);

                // Both buttons are refreshed together, so the chosen one shows checked and the
                // other unchecked.
                IoC.Resolve<RibbonManager>().UpdateUI(RibbonCommandKind.cmdButtonSortNaturalMethod, RibbonCommandKind.cmdButtonSortAlphabeticalMethod);
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

    }
}
