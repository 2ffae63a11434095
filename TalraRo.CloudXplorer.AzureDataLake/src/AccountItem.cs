using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Azure.DataLake.Commands;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// Represents an Azure Data Lake store account near the filesystem hierarchy.
    /// </summary>
    /// <seealso cref="StorageItemBase" />
    /// <seealso cref="Common.Storage.ICloudAccountItem" />
    /// <seealso cref="System.IEquatable{AccountItem}" />
    /// <seealso cref="ISerializable" />
    /// <seealso cref="IContextMenuBehavior" />
    [Serializable]
    public class AccountItem : StorageItemBase, Common.Storage.ICloudAccountItem, IEquatable<AccountItem>, ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountItem" /> class.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <exception cref="ArgumentNullException">account</exception>
        public AccountItem(Common.Storage.IStorageAccount account)
        {
            // The account is the only state an account item holds, so a null here would break the
            // name, hash code and equality later.
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            this.StorageAccount = account;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountItem" /> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        protected AccountItem(SerializationInfo info, StreamingContext context)
        {
            // Reads back the one value written by GetObjectData under the key "StorageAccount";
            // renaming either key breaks round trips.
            this.StorageAccount = (Common.Storage.IStorageAccount)info.GetValue("StorageAccount", typeof(Common.Storage.IStorageAccount));
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the account is written, so the inherited Tag is not carried across
            // serialization.
            info.AddValue("StorageAccount", this.StorageAccount);
        }

        /// <summary>
        /// Gets the storage account.
        /// </summary>
        /// <value>
        /// The storage account.
        /// </value>
        public Common.Storage.IStorageAccount StorageAccount { get; private set; }

        /// <summary>
        /// Gets the size (if the item is a file.)
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public long? Size
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            // The displayed name comes from the account's ToString, so it follows whatever that
            // method returns.
            get { return this.StorageAccount.ToString(); }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the last modified date.
        /// </summary>
        /// <value>
        /// The last modified date.
        /// </value>
        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ghost, for example if the policy being delete protected 
        /// then the file will be marked as a ghost in the list view to indicate that it's marked for deletion.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ghost; otherwise, <c>false</c>.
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
        /// Gets the menu items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="modifierKeys">The modifier keys.</param>
        /// <returns></returns>
        public MenuItemCommandBase[] GetMenuItems(Common.Storage.ICloudItem[] items, Keys modifierKeys)
        {
            // A null selection gets the account-level menu; the leading null entry comes before
            // the sign-out command.
            if (items == null)
            {
                return new MenuItemCommandBase[]
                    {
                        null,
                        new MenuItemCommand<LogoutCommand>
                            {
                                Text = Properties.Menus.Signout,
                                CanHide = true,
                            }
                    };
            }

            // An empty selection gets the upload and new-folder commands, with a null entry
            // between them.
            if (items.Length == 0)
            {
                return new MenuItemCommandBase[]
                    {
                        new MenuItemCommand<UploadCommand>
                            {
                                Text = Properties.Menus.Upload,
                            },
                        null,
                        new MenuItemCommand<NewFolderCommand>
                            {
                                Text = Properties.Menus.NewFolder,
                                CanHide = true
                            },
                    };
            }

            // Any non-empty selection gets an empty menu rather than null.
            return new MenuItemCommandBase[0];
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Another AccountItem is compared by its account; anything else falls back to
            // reference equality from the base.
            if (obj is AccountItem)
            {
                return this.Equals((AccountItem)obj);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the account so that equal items, which share an equal account, hash alike.
            return this.StorageAccount.GetHashCode();
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(AccountItem other)
        {
            // Throws if other is null, since other.StorageAccount is read without a check.
            return this.StorageAccount.Equals(other.StorageAccount);
        }

        /// <summary>
        /// Gets the parent, null will be returned if this is the top-most item.
        /// </summary>
        /// <returns></returns>
        public Common.Storage.ICloudItem GetParent()
        {
            // The account is the top of the hierarchy, so it has no parent.
            return null;
        }
    }
}
