/*
 * Wraps an IStorageAccount as the root item of the Azure Files tree: it has no parent, no size,
 * type or date, and its display name is the account's string form. Equality and hashing both go
 * through the wrapped account, so two items built from equal accounts match each other, including
 * as dictionary keys. Serialization writes only the account, under the key "StorageAccount", and
 * the protected constructor reads it back. The context menu offers the signatures and new share
 * commands only when nothing is selected, and IsCacheable depends on the kind of account info the
 * account carries.
 */
using System;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureFiles.Commands;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AzureFiles
{
    [Serializable]
    public class AccountItem : StorageItemBase, ICloudAccountItem, IEquatable<AccountItem>, ISerializable, ICacheBehavior, IContextMenuBehavior
    {
        /// <summary>
        /// Rejecting null here lets every other member dereference StorageAccount without checking
        /// it.
        /// </summary>
        public AccountItem(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            this.StorageAccount = account;
        }

        /// <summary>
        /// Deserialization constructor; the key it reads must stay the same as the one
        /// GetObjectData writes, or restored items lose their account.
        /// </summary>
        protected AccountItem(SerializationInfo info, StreamingContext context)
        {
            this.StorageAccount = (IStorageAccount)info.GetValue("StorageAccount", typeof(IStorageAccount));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("StorageAccount", this.StorageAccount);
        }

        #region Properties

        public IStorageAccount StorageAccount { get; private set; }

        public long? Size
        {
            get { return null; }
        }

        public string Name
        {
            get { return this.StorageAccount.ToString(); }
        }

        public string Type
        {
            get { return null; }
        }

        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        public bool IsGhost
        {
            get { return false; }
        }

        public bool IsLink
        {
            get { return false; }
        }

        #endregion

        #region IContextMenuBehavior

        /// <summary>
        /// A non-empty selection gets an empty array, so these account commands appear only for the
        /// account itself. A null or empty selection gets a four-entry array in which a null entry
        /// sits before each of the two commands.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items != null && items.Length > 0)
            {
                return new MenuItemCommandBase[0];
            }
            else
            {
                return new MenuItemCommandBase[]
                {
                    null,
                    new MenuItemCommand<AccountSignaturesCommand> { Text = Properties.Menus.Signatures, CanHide = true },
                    null,
                    new MenuItemCommand<NewShareCommand> { Text = Properties.Menus.NewShare, CanHide = true }
                };
            }
        }

        #endregion

        #region IEquatable<AccountItem>

        /// <summary>
        /// Another AccountItem is compared by its account; any other object falls back to
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is AccountItem)
            {
                return Equals((AccountItem)obj);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the account so the hash agrees with Equals, which also compares only the account.
        /// </summary>
        public override int GetHashCode()
        {
            return this.StorageAccount.GetHashCode();
        }

        public bool Equals(AccountItem other)
        {
            return this.StorageAccount.Equals(other.StorageAccount);
        }

        #endregion

        #region ICacheBehavior

        /// <summary>
        /// The "as" cast yields null for any other account info type, so such accounts are never
        /// cacheable; shared access accounts are not cacheable either.
        /// </summary>
        public bool IsCacheable
        {
            get 
            {
                var azureInfo = this.StorageAccount.AccountInfo as StorageAccountInfo;
                return azureInfo != null && !azureInfo.IsSharedAccess;
            }
        }

        #endregion

        #region ICloudItem Members

        /// <summary>
        /// The account is the root of the tree, so there is no parent.
        /// </summary>
        public ICloudItem GetParent()
        {
            return null;
        }

        #endregion
    }
}
