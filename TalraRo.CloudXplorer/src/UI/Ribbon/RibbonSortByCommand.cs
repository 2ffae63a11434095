/*
 * Abstract base for the sort-key toggle buttons. Each subclass names a SortType, and its button is
 * checked when ListManager.SortIndex equals that type's integer value. Executing re-sorts the list
 * by that key, keeping the current direction and alphabetical flag, then refreshes all four
 * sort-key buttons so the one checked before clears.
 */
using RibbonLib;
using RibbonLib.Controls;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonSortByCommand Class

    internal abstract class RibbonSortByCommand : RibbonCommand
    {
        # region RibbonSortByCommand Methods

        public abstract SortType SortType { get; }

        public override bool IsChecked
        {
            // The comparison casts SortType to int, so SortType values and SortIndex must share
            // one numbering.
            get { return IoC.Resolve<ListManager>().SortIndex == (int)SortType; }
        }

        public override BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            // The toggle's initial state is read once, at creation; later changes come through
            // UpdateUI.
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
                IoC.Resolve<ListManager>().SortItems((int)SortType, IoC.Resolve<ListManager>().SortDescending, IoC.Resolve<ListManager>().SortAlphabetically, true);
                IoC.Resolve<RibbonManager>().UpdateUI(RibbonCommandKind.cmdButtonSortByDateModified,
                                         RibbonCommandKind.cmdButtonSortBySize,
                                         RibbonCommandKind.cmdButtonSortByType,
                                         RibbonCommandKind.cmdButtonSortByName);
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
