/*
 * Decides whether the current tree or list selection can be added to favorites, and adds it
 * through the favorites manager. CanExecute first requires the ShowFavorites setting. It then
 * checks either the single selected item or, when the state has no item array, the parent. Execute
 * runs the same check again before adding anything.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Favorites;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class AddFavoriteCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (!IoC.Resolve<SettingsManager>().Settings.ShowFavorites)
                return false;

            if (state != null)
            {
                if (state.Items != null)
                {
                    // Exactly one item is required, so an empty array and a multi-selection both
                    // disable the command.
                    if (state.Items.Length < 1 || state.Items.Length > 1)
                        return false;

                    var item = state.Items[0];
                    // Account and blob items cannot be added as favorites.
                    if (item is ICloudAccountItem || item is ICloudBlobItem)
                        return false;

                    // An item that already belongs to the favorites account, or is already a
                    // favorite, cannot be added again.
                    return item.StorageAccount.Type != StorageAccountType.Favorites && !IoC.Resolve<IFavoritesManager>().Contains(item);
                }

                // With no item array, the command falls back to the parent node under the same
                // rules, with the account check applied to the parent.
                return state.Parent != null && !(state.Parent is ICloudAccountItem) && 
                    state.Parent.StorageAccount.Type != StorageAccountType.Favorites && !IoC.Resolve<IFavoritesManager>().Contains(state.Parent);
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                // The loop adds each item, but CanExecute has already limited the array to one
                // item.
                if (state.Items != null)
                    foreach (var item in state.Items)
                        IoC.Resolve<IFavoritesManager>().AddFavorite(item);
                else if (state.Parent != null)
                    IoC.Resolve<IFavoritesManager>().AddFavorite(state.Parent);
            }
        }
    }
}
