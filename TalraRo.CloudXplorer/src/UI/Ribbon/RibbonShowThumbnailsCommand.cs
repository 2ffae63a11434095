/*
 * Ribbon toggle button for the ShowThumbnails flag held in SettingsManager.Settings. The button
 * takes that flag's value whenever settings load. Execute flips the flag, resets the
 * ThumbnailManager and invalidates the list so items are redrawn under the new value.
 */
using RibbonLib;
using RibbonLib.Controls;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonShowThumbnailsCommand Class

    internal class RibbonShowThumbnailsCommand : RibbonCommand
    {
        # region RibbonShowThumbnailsCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonThumbnails; }
        }

        # endregion

        # region RibbonShowThumbnailsCommand Methods

        public override BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            var button = new RibbonToggleButton(ribbon, (uint) Kind);
            IoC.Resolve<SettingsManager>().Loaded += (sender, e) => button.BooleanValue = IsChecked;
            return button;
        }

        public override bool IsChecked
        {
            get { return IoC.Resolve<SettingsManager>().Settings.ShowThumbnails; }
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
                // Flips the flag in place, so true becomes false and false becomes true. Nothing
                // in this method saves the change.
                IoC.Resolve<SettingsManager>().Settings.ShowThumbnails = !IoC.Resolve<SettingsManager>().Settings.ShowThumbnails;

                // The thumbnail manager is reset before the list is invalidated, so the redraw
                // comes after the reset.
                IoC.Resolve<ThumbnailManager>().Reset();
                IoC.Resolve<ListManager>().Invalidate();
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
