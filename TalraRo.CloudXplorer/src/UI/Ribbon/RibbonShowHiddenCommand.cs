/*
 * Toggle button that flips the ShowHiddenItems setting and rebuilds the views so the change
 * appears. Its checked state is read live from SettingsManager. The button is synced again each
 * time settings are loaded. Execute inverts the setting and then refreshes.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Infrastructure;
using RibbonLib;
using RibbonLib.Controls;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonShowHiddenCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonHidden; }
        }

        public override BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            var button = new RibbonToggleButton(ribbon, (uint)Kind);

            // Settings may load after the button exists, so the handler pushes the loaded value
            // onto the toggle.
            IoC.Resolve<SettingsManager>().Loaded += (sender, e) =>
            {
                button.BooleanValue = IsChecked;
            };

            return button;
        }

        public override bool IsChecked
        {
            get { return IoC.Resolve<SettingsManager>().Settings.ShowHiddenItems; }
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
                IoC.Resolve<SettingsManager>().Settings.ShowHiddenItems = !IoC.Resolve<SettingsManager>().Settings.ShowHiddenItems;

                // Cached listings were built under the old setting, so they are dropped before the
                // refresh reads storage again.
                Cache.Clear();

                // Stored before Refresh so the list can select the same items again once it
                // repopulates.
                IoC.Resolve<ListManager>().SelectItemsAfterPopulate = IoC.Resolve<ListManager>().SelectedItems;

                IoC.Resolve<HierarchyManager>().Refresh();
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
