using System;
using System.Collections.Generic;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Favorites
{
	public interface IFavoritesManager
	{
		IList<ICloudItem> Favorites { get; }

		event EventHandler FavoritesChanged;

		void Initialize();

		void Load();

		bool Contains(ICloudItem item);

		void AddFavorite(ICloudItem item);

		void RemoveFavorite(ICloudItem item);

		void RemoveFavorites(ICloudItem[] items);
	}
}
