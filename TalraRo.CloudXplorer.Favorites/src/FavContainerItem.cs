/*
 * Wraps a container item from another account type as a favorites entry. The wrapped item is held
 * by the aggregating base, while this node reports its own favorites account, a settable display
 * name, and null size, type and date. Its parent is a newly built favorites root, and its menu
 * offers only removal.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Behaviors;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Favorites.Properties;
using TalraRo.CloudXplorer.Favorites.Commands;

namespace TalraRo.CloudXplorer.Favorites
{
    [Serializable]
    public class FavContainerItem : FavAggregatingItemBase, ICloudContainerItem, IContextMenuBehavior
    {
        #region ICloudContainerItem Members

        public IStorageAccount StorageAccount { get; private set; }

        #endregion

        #region Constructors

        public FavContainerItem(ICloudItem item)
            : base(item)
        {
            // The wrapped item's account is not reused; each instance gets a new favorites account
            // built from default account info.
            StorageAccount = new StorageAccount(new StorageAccountInfo(), StorageAccountType.Favorites);
        }
 
        #endregion

        public long? Size { get { return null; } }
        public string Name { get; set; }
        public string Type { get { return null; } }
        public DateTime? LastModifiedUtc { get { return null; } }
        public bool IsGhost { get { return false; } }
        public bool IsLink { get { return false; } }

        #region IContextMenuBehavior Members

        /// <summary>
        /// Unlike the root item, this method does not check the selection, so the remove entry is
        /// returned even for a null or empty array.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            var res = new[]
                          {
                              new MenuItemCommand<RemoveFavoriteCommand>()
                                  { Text = Menus.RemoveFavorites, CanHide = true},
                          };
            return res;

        }
        public object Tag { get; set; }

        #endregion

        public ICloudItem GetParent()
        {
            // Builds a new root on every call instead of returning a stored reference.
            return new FavAccountItem(new StorageAccount(new StorageAccountInfo(), StorageAccountType.Favorites));
        }
    }
}
