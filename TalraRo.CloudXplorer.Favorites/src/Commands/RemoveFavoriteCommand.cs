using System.ComponentModel.Composition;
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Favorites;
using TalraRo.CloudXplorer.Common.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Favorites.Commands
{
    [Export]
    class RemoveFavoriteCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state == null)
                return false;

            if (state.Items != null)
            {
                // All returns true for an empty sequence, so a non-null but empty selection also
                // passes here.
                if (state.Items.All(x => (x is FavContainerItem || x is FavDirectoryItem)))
                    return true;
            }
            if (state.Parent != null)
            {
                if (state.Parent is FavContainerItem || state.Parent is FavDirectoryItem)
                    return true;
            }

            return false;
        }

        public override void Execute(CommandState state)
        {

            // Execute re-checks its own guard because it can be called directly, without going
            // through CanExecute.
            if (CanExecute(state) == false)
                return;

            // Whenever Items is non-null and holds only favorites, the selection decides what is
            // removed and Parent is not looked at.
            if (state.Items != null && state.Items.All(x => (x is FavContainerItem || x is FavDirectoryItem)))
            {
                IoC.Resolve<IFavoritesManager>().RemoveFavorites(state.Items
                    .Cast<FavAggregatingItemBase>()
                    .Select(x => x.Item)
                    .ToArray());
            }
            else if (state.Parent != null)
            {
                // Removes the parent location's own bookmark, for when no favorite item list is supplied.
                IoC.Resolve<IFavoritesManager>().RemoveFavorite(((FavAggregatingItemBase)state.Parent).Item);
            }
        }
    }
}
