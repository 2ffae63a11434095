using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.Commands;
using TalraRo.CloudXplorer.WindowsAzure.Properties;
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// Represents a storage account.
    /// </summary>
    [Serializable]
    public class AccountItem : ItemBase, ICloudAccountItem, IEquatable<AccountItem>, ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountItem"/> class.
        /// </summary>
        /// <param name="account">The underlying storage account.</param>
        public AccountItem(IStorageAccount account)
        {
            // A null account is rejected here because Name, Equals and GetHashCode all dereference
            // StorageAccount without a check.
            if(account == null)
            {
                throw new ArgumentNullException(nameof(account));
            }

            StorageAccount = account;
        }

        #region Protected Serialization Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountItem"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected AccountItem(SerializationInfo info, StreamingContext context)
        {
            // Reads back the value stored under the same "StorageAccount" key that GetObjectData
            // writes; renaming the key in one place breaks deserialization of saved items.
            StorageAccount = (IStorageAccount)info.GetValue("StorageAccount", typeof (IStorageAccount));
        }

        #endregion

        #region GetMenuItems()

        /// <summary>
        /// Gets the menu items for a set of cloud items.
        /// </summary>
        /// <param name="items">The items requesting menu items.</param>
        /// <returns>The menu items for a set of cloud items.</returns>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items)
        {
            if(items != null && items.Length > 0)
            {
                // The leading null entry is part of the returned menu items, ahead of the two
                // snapshot commands.
                return new MenuItemCommandBase[]
                {
                    null,
                    new MenuItemCommand<DeleteSnapshotsCommand>
                    {
                        Text = Menus.DeleteSnapshots,
                        CanHide = true
                    },
                    new MenuItemCommand<SnapshotCommand>
                    {
                        Text = Menus.CreateSnapshots,
                        CanHide = true
                    }
                };
            }

            // A null or empty selection gets an empty array rather than null.
            return new MenuItemCommandBase[0];
        }

        #endregion

        #region GetObjectData()

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("StorageAccount", StorageAccount);
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// Gets the underlying storage account.
        /// </summary>
        /// <value>The underlying storage account.</value>
        public IStorageAccount StorageAccount { get; private set; }

        /// <summary>
        /// Gets the size of this item.
        /// </summary>
        /// <value>The size of this item.</value>
        public long? Size
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the name of this item.
        /// </summary>
        /// <value>The name of this item.</value>
        public string Name
        {
            get
            {
                // Falls back to the account name when no display name is set, so an empty display
                // name never appears as the item name.
                return !string.IsNullOrEmpty(StorageAccount.DisplayName)
                           ? StorageAccount.DisplayName
                           : StorageAccount.AccountInfo.AccountName;
            }
        }

        /// <summary>
        /// Gets the type of this item.
        /// </summary>
        /// <value>The type of this item.</value>
        public string Type
        {
            get { return null; }
        }

        /// <summary>
        /// Gets when this item was last modified in UTC time.
        /// </summary>
        /// <value>When this item was last modified in UTC time.</value>
        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        /// <summary>
        /// Gets or sets the object that contains data about this item.
        /// </summary>
        /// <value>The object that contains data about this item.</value>
        public object Tag { get; set; }

        #endregion

        #region Implementation of IEquatable<AccountItem>

        /// <summary>
        /// Determines if the current item is the same as the specified item.
        /// </summary>
        /// <param name="obj">The item to compare against.</param>
        public override bool Equals(object obj)
        {
            // Only AccountItem arguments use the account comparison; anything else, including
            // null, falls back to the base comparison.
            if(obj is AccountItem)
            {
                return Equals((AccountItem)obj);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hash code function.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Hashing the account keeps GetHashCode consistent with Equals, which compares only
            // the accounts.
            return StorageAccount.GetHashCode();
        }

        /// <summary>
        /// Determines if the current item is the same as the specified item.
        /// </summary>
        /// <param name="other">The item to compare against.</param>
        public bool Equals(AccountItem other)
        {
            // Two items are equal whenever their accounts are equal, so a renamed item built from
            // a new account compares by that account alone; a null argument throws here.
            return StorageAccount.Equals(other.StorageAccount);
        }

        #endregion
    }
}
