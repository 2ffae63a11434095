/*
 * Abstract base for the list-view layout toggle buttons. Each subclass supplies a Kind and a
 * Layout, and a button is checked when the ListManager's list view currently uses that layout.
 * Executing switches the view and asks the RibbonManager to refresh all four layout buttons.
 */
using System.Windows.Forms;

using RibbonLib;
using RibbonLib.Controls;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonLayoutCommand Class

    internal abstract class RibbonLayoutCommand : RibbonCommand
    {
        # region RibbonLayoutCommand Methods

        public abstract View Layout { get; }

        public override bool IsChecked
        {
            get { return IoC.Resolve<ListManager>().ListView.View == Layout; }
        }

        public override BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            // The toggle's initial state is read once, at creation; later changes are shown
            // through UpdateUI.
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
                IoC.Resolve<ListManager>().ListView.View = Layout;
                // All four kinds are refreshed, not just this one, so the button checked before
                // the switch is cleared.
                IoC.Resolve<RibbonManager>().UpdateUI(RibbonCommandKind.cmdButtonLayoutDetails,
                                         RibbonCommandKind.cmdButtonLayoutLargeIcons,
                                         RibbonCommandKind.cmdButtonLayoutList,
                                         RibbonCommandKind.cmdButtonLayoutSmallIcons);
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
