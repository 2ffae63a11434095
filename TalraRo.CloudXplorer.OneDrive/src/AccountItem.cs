using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Commands;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;
using TalraRo.CloudXplorer.OneDrive.Properties;
using Ionic.Zip;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// Represents a OneDrive account.
    /// </summary>
    [Serializable]
    public class AccountItem : StorageItemBase, ICloudAccountItem, IEquatable<AccountItem>, ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountItem"/> class.
        /// </summary>
        /// <param name="account">The account.</param>
        public AccountItem(IStorageAccount account)
        {
            // A null account is rejected here, so Name, GetHashCode and Equals can read
            // StorageAccount without a check.
            if (account == null) throw new ArgumentNullException("account");

            StorageAccount = account;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountItem"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        protected AccountItem(SerializationInfo info, StreamingContext context)
        {
            // Reads the same "StorageAccount" key that GetObjectData writes; renaming either side
            // breaks restoring saved items.
            StorageAccount = (IStorageAccount)info.GetValue("StorageAccount", typeof(IStorageAccount));
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The account is the only state written, because equality and hashing depend on it
            // alone.
            info.AddValue("StorageAccount", StorageAccount);
        }

        /// <summary>
        /// Gets the storage account associated with this account item.
        /// </summary>
        /// <value></value>
        public IStorageAccount StorageAccount { get; private set; }

        /// <summary>
        /// Gets the item size.
        /// </summary>
        /// <value></value>
        public long? Size { get { return null; } }

        /// <summary>
        /// Gets the item name.
        /// </summary>
        /// <value></value>
        public string Name
        {
            // The display name is whatever the account's ToString gives, so it follows any display
            // name set on the account.
            get { return StorageAccount.ToString(); }
        }

        /// <summary>
        /// Gets the item type.
        /// </summary>
        /// <value></value>
        public string Type
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the last modified date in UTC.
        /// </summary>
        /// <value></value>
        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a virtual item.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is ghost; otherwise, <c>false</c>.
        /// </value>
        public bool IsGhost
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a link.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is link; otherwise, <c>false</c>.
        /// </value>
        public bool IsLink
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a list of supported menu items.
        /// </summary>
        /// <param name="items">The items (null indicates all items, empty list indicates no specific selection).</param>
        /// <param name="modifierKeys">The modifier keys.</param>
        /// <returns></returns>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            // null indicates all items
            if (items == null)
            {
                // With no selection, the menu shows a leading separator entry (the null) followed
                // by sign-out.
                return new MenuItemCommandBase[] { 
                    null,
                    new MenuItemCommand<LogoutCommand>() { Text = Menus.Signout, CanHide = true }
                };
            }

            if (items.Length == 0)
            {
                // An empty selection means the account itself was clicked, so upload and new
                // folder target the account root.
                return new MenuItemCommandBase[] { 
                    new MenuItemCommand<UploadCommand>() { Text = Menus.Upload }, 
                    null,
                    new MenuItemCommand<NewFolderCommand>() { Text = Menus.NewFolder, CanHide = true }
                };
            }

            // Any selection of specific items adds no account-level entries.
            return new MenuItemCommandBase[0];
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Only another AccountItem is compared by account; any other type falls through to
            // reference equality.
            if (obj is AccountItem)
            {
                return Equals((AccountItem)obj);
            }
            
            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes by account to stay consistent with Equals, which also compares only the
            // account.
            return StorageAccount.GetHashCode();
        }

        /// <summary>
        /// Equals the specified account.
        /// </summary>
        /// <param name="other">The account.</param>
        /// <returns></returns>
        public bool Equals(AccountItem other)
        {
            // Throws if other is null, because other.StorageAccount is read without a check.
            return StorageAccount.Equals(other.StorageAccount);
        }

        /// <summary>
        /// Gets the parent container.
        /// </summary>
        /// <returns>An instance of an <see cref="ICloudItem"/>, otherwise null.</returns>
        public ICloudItem GetParent()
        {
            // An account is the top of the hierarchy and has no parent.
            return null;
        }
    }
}
