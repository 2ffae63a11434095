/*
 * Wraps an IStorageAccount as the top item of the BackBlaze tree, with no parent, size, type or
 * date, and a name taken from the account's string form. Equality and hashing go to the wrapped
 * account, so two AccountItem instances built for equal accounts compare equal.
 * BucketItem.GetParent depends on this, because it builds a new AccountItem on each call.
 * Serialization stores only the account, under the "StorageAccount" key that the protected
 * constructor reads back.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.BackBlaze.Commands;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze
{
    [Serializable]
    public class AccountItem : StorageItemBase, ICloudAccountItem, IEquatable<AccountItem>, ISerializable, IContextMenuBehavior
    {
        public AccountItem(IStorageAccount account)
        {
            // Name, GetHashCode and Equals all dereference StorageAccount, so a null account is
            // rejected here.
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            StorageAccount = account;
        }

        /// <summary>
        ///     Used for deserialization.
        /// </summary>
        protected AccountItem(SerializationInfo info, StreamingContext context)
        {
            // The key must match the one written in GetObjectData.
            StorageAccount = (IStorageAccount)info.GetValue("StorageAccount", typeof(IStorageAccount));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("StorageAccount", StorageAccount);
        }

        public IStorageAccount StorageAccount { get; private set; }

        #region ICloudItem Members

        public long? Size
        {
            get { return null; }
        }

        public string Name
        {
            get { return StorageAccount.ToString(); }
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

        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            // Only a non-null, empty array gets the New Bucket entry. A null array or any selected
            // items get an empty menu.
            if (items != null && items.Length == 0)
            {
                return new MenuItemCommandBase[] {
                    null,
                    new MenuItemCommand<NewBucketCommand>() {Text = Properties.Menus.NewBucket, CanHide = true}
                };
            }

            return new MenuItemCommandBase[0];
        }

        public override bool Equals(object obj)
        {
            var other = obj as AccountItem;
            if (other != null)
            {
                return Equals(other);
            }

            // Objects that are not AccountItem instances fall back to the base comparison.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashing the account keeps GetHashCode consistent with Equals(AccountItem).
            return StorageAccount.GetHashCode();
        }

        #region IEquatable<AccountItem> Members

        public bool Equals(AccountItem other)
        {
            return StorageAccount.Equals(other.StorageAccount);
        }

        #endregion

        public ICloudItem GetParent()
        {
            // Accounts are the root of the tree, so there is no parent.
            return null;
        }
    }
}
