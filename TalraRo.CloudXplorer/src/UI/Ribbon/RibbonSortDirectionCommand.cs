/*
 * Abstract base for the ascending and descending toggle buttons. A subclass fixes SortDescending,
 * and the button is checked when the list's current direction matches it. Executing re-sorts with
 * that direction, keeping the current sort index and alphabetical flag. Afterwards both direction
 * buttons are refreshed so their checked states swap.
 */
using RibbonLib;
using RibbonLib.Controls;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonSortDirectionCommand Class

    internal abstract class RibbonSortDirectionCommand : RibbonCommand
    {

        # region RibbonSortDirectionCommand Methods

        public abstract bool SortDescending { get; }

        public override bool IsChecked
        {
            get { return IoC.Resolve<ListManager>().SortDescending == SortDescending; }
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
                // The current SortIndex and SortAlphabetically are passed back unchanged, so only
                // the direction changes. For example, a list sorted by name ascending becomes
                // sorted by name descending.
                IoC.Resolve<ListManager>().SortItems(IoC.Resolve<ListManager>().SortIndex, SortDescending, IoC.Resolve<ListManager>().SortAlphabetically, true);
                IoC.Resolve<RibbonManager>().UpdateUI(RibbonCommandKind.cmdButtonSortDescending,
                                                      RibbonCommandKind.cmdButtonSortAscending);
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
        # endregion

    }

    # endregion

    # endregion
}
