/*
 * Ribbon toggle button that shows or hides the report view through ReportManager. Its checked
 * state mirrors ReportManager.Showing and is pushed to the button each time SettingsManager raises
 * Loaded; it is not set when the button is created.
 */
using RibbonLib;
using RibbonLib.Controls;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonReportCommand Class

    internal class RibbonReportCommand : RibbonCommand
    {

        # region RibbonReportCommand Methods

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonReport; }
        }

        public override BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            var button = new RibbonToggleButton(ribbon, (uint) Kind);
            IoC.Resolve<SettingsManager>().Loaded += (sender, e) => button.BooleanValue = IsChecked;
            return button;
        }

        public override bool CanExecute()
        {
            return true;
        }

        public override bool IsChecked
        {
            get { return IoC.Resolve<ReportManager>().Showing; }
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // Showing is read once to pick the branch: true hides the view and false shows it.
                // Two clicks therefore return the view to its starting state.
                if (IoC.Resolve<ReportManager>().Showing)
                {
                    IoC.Resolve<ReportManager>().HideUI();
                }
                else
                {
                    IoC.Resolve<ReportManager>().ShowUI();
                }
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
