/*
 * Represents the root node of the favorites tree. It wraps a storage account, shows a fixed
 * resource name, has no parent, and offers a single remove-favorite menu entry when the selection
 * is not empty. Serialization stores only the account, and equality and hashing both defer to that
 * account, so two roots over equal accounts compare equal.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Favorites.Commands;
using TalraRo.CloudXplorer.Favorites.Properties;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Favorites
{
    [Serializable]
    public class FavAccountItem : FavItemBase, ICloudAccountItem, IEquatable<FavAccountItem>, IContextMenuBehavior
    {
        #region Properties

        public IStorageAccount StorageAccount { get; private set; }

        public long? Size { get { return null; } }

        public string Name { get { return Resources.Favorites; } }

        public string Type { get { return null;  } }

        public DateTime? LastModifiedUtc { get { return null; } }

        #endregion

        #region Constructors

        public FavAccountItem(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            StorageAccount = account;
        }

        /// <summary>
        /// Deserialization constructor paired with GetObjectData: both use the key
        /// "StorageAccount", so renaming one breaks round trips.
        /// </summary>
        protected FavAccountItem(SerializationInfo info, StreamingContext context)
        {
            StorageAccount = (IStorageAccount)info.GetValue("StorageAccount", typeof(IStorageAccount));
        }

        #endregion

        #region ICloudAccountItem Members

        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            // A null or empty selection yields an empty array rather than null, so callers can
            // enumerate the result without checking it.
            if (items == null || items.Length == 0) return new MenuItemCommandBase[0];

            var res = new[]
                          {
                              new MenuItemCommand<RemoveFavoriteCommand>()
                                  {Text = Menus.RemoveFavorites, CanHide = true},
                          };
            return res;
        }

        public object Tag { get; set; }

        public bool IsGhost { get { return false; } }

        public bool IsLink { get { return false; } }

        #endregion

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("StorageAccount", StorageAccount);
        }

        #endregion

        #region IEquatable<FavAccountItem> Members

        public bool Equals(FavAccountItem other)
        {
            // Reads other.StorageAccount without a check, so a null argument throws; the object
            // override never passes null here because null fails its type test.
            return StorageAccount.Equals(other.StorageAccount);
        }

        #endregion

        #region Object Overrides

        public override bool Equals(object obj)
        {
            if (obj is FavAccountItem)
            {
                return Equals((FavAccountItem)obj);
            }

            // Any argument that is not a FavAccountItem, including null, is passed to the base
            // class comparison.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashes the account so that items equal under Equals also share a hash code in
            // hash-based collections.
            return StorageAccount.GetHashCode();
        }

        #endregion

        public ICloudItem GetParent()
        {
            return null;
        }
    }
}
