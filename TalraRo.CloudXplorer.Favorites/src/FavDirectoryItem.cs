/*
 * Wraps a folder item from another account type as a favorites entry, in the same way as the
 * container wrapper. The source folder is held by the aggregating base, and this node carries its
 * own favorites account and an editable name. Prefix, size, type and date are all null, and the
 * parent is a freshly built favorites root.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Behaviors;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Commands;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Favorites.Properties;
using TalraRo.CloudXplorer.Favorites.Commands;

namespace TalraRo.CloudXplorer.Favorites
{
    [Serializable]
    public class FavDirectoryItem : FavAggregatingItemBase, ICloudFolderItem, IContextMenuBehavior
    {
        #region Constructors

        public IStorageAccount StorageAccount { get; private set; }

        public FavDirectoryItem(ICloudItem item)
            : base(item)
        {
            // Each wrapper gets a new favorites account rather than the folder's own account; the
            // real account stays reachable through the base's Item.
            StorageAccount = new StorageAccount(new StorageAccountInfo(), StorageAccountType.Favorites);
        }

        #endregion

        #region ICloudItem Members

        public long? Size { get { return null; } }

        public string Name { get; set; }

        public string Type { get { return null; } }

        public DateTime? LastModifiedUtc { get { return null; } }

        /// <summary>
        /// Because Prefix is null, a favorite folder exposes no path prefix of its own.
        /// </summary>
        public string Prefix { get { return null; } }

        public bool IsGhost { get { return false; } }

        public bool IsLink { get { return false; } }

        #endregion

        #region IContextMenuBehavior Members

        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            var res = new[]
            {
                new MenuItemCommand<RemoveFavoriteCommand>()
                    { Text = Menus.RemoveFavorites, CanHide = true},
            };
            return res;
        }

        public object Tag{ get; set; }

        #endregion

        public ICloudItem GetParent()
        {
            return new FavAccountItem(new StorageAccount(new StorageAccountInfo(), StorageAccountType.Favorites));
        }
    }
}
