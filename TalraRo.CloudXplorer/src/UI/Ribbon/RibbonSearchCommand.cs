/*
 * Ribbon toggle button that opens or closes the search panel managed by SearchManager. IsChecked
 * reads SearchManager.Showing, and a handler on SettingsManager.Loaded copies that value onto the
 * button after settings load.
 */
using RibbonLib;
using RibbonLib.Controls;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonSearchCommand Class

    internal class RibbonSearchCommand : RibbonCommand
    {

        # region RibbonSearchCommand Methods

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonSearch; }
        }

        public override BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            var button = new RibbonToggleButton(ribbon, (uint) Kind);
            // The button is returned without an initial BooleanValue; its state is first set when
            // Loaded fires.
            IoC.Resolve<SettingsManager>().Loaded += (sender, e) => button.BooleanValue = IsChecked;
            return button;
        }
        public override bool CanExecute()
        {
            return true;
        }

        public override bool IsChecked
        {
            get { return IoC.Resolve<SearchManager>().Showing; }
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // Showing decides the direction: true calls HideUI and false calls ShowUI, so each
                // click flips the panel.
                if (IoC.Resolve<SearchManager>().Showing)
                {
                    IoC.Resolve<SearchManager>().HideUI();
                }
                else
                {
                    IoC.Resolve<SearchManager>().ShowUI();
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
