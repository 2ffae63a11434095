/*
 * A ribbon toggle that shows or hides the Favorites node in the tree. The choice is stored in the
 * ShowFavorites setting, and the toggle's checked state is read from that setting.
 */
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.Common;
using RibbonLib.Controls;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    class RibbonShowFavoritesCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonFavorites;
            }
        }

        public override BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            RibbonToggleButton button = new RibbonToggleButton(ribbon, (uint)Kind);

            // Re-syncs the toggle's checked state every time settings are loaded, so the button
            // matches the stored ShowFavorites value.
            IoC.Resolve<SettingsManager>().Loaded += (sender, e) =>
                button.BooleanValue = IsChecked;

            return button;
        }

        public override bool IsChecked
        {
            get
            {
                return IoC.Resolve<SettingsManager>().Settings.ShowFavorites;
            }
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
                if (IoC.Resolve<SettingsManager>().Settings.ShowFavorites)
                {
                    IoC.Resolve<HierarchyManager>().RemoveFavoritesNode();
                }
                else
                {
                    // InitFavorites runs only on the show path, and only after the node has been
                    // added.
                    IoC.Resolve<HierarchyManager>().AddFavoritesNode();
                    IoC.Resolve<HierarchyManager>().InitFavorites();
                }

                // The setting is flipped after the tree has changed, so the branch above tests the
                // state from before the click.
                IoC.Resolve<SettingsManager>().Settings.ShowFavorites = !IoC.Resolve<SettingsManager>().Settings.ShowFavorites;
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }

        }
    }
}
