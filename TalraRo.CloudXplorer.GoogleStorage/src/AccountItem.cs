/*
 * Wraps a storage account as the root node of the Google Storage tree, exposing it through the
 * common item interfaces so the explorer can list, compare, serialize and build a context menu for
 * it. The account is the only state: name, equality, hash code and serialization all derive from
 * it. The item has no parent. Size, type and modification time are null and the ghost and link
 * flags are always false.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Commands;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    [Serializable]
    public class AccountItem : StorageItemBase, ICloudAccountItem, IEquatable<AccountItem>, System.Runtime.Serialization.ISerializable, IContextMenuBehavior
    {
        #region Constructors

        /// <summary>
        /// Rejects a null account, because Name, Equals, GetHashCode and GetObjectData all read
        /// StorageAccount without checking it.
        /// </summary>
        public AccountItem(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            StorageAccount = account;
        }

        #endregion
        
        #region Storage

        /// <summary>
        /// Assigned only by the constructors and never changed afterwards, so the hash code stays
        /// stable while the item sits in a dictionary or set.
        /// </summary>
        public IStorageAccount StorageAccount { get; private set; }

        #endregion

        #region ICloudAccountItem Members

        public long? Size
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The displayed name is whatever the account's ToString returns.
        /// </summary>
        public string Name
        {
            get
            {
                return StorageAccount.ToString();
            }
        }

        public string Type
        {
            get
            {
                return null;
            }
        }

        public DateTime? LastModifiedUtc
        {
            get
            {
                return null;
            }
        }

        public bool IsGhost
        {
            get
            {
                return false;
            }
        }

        public bool IsLink
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Chooses commands by the number of selected items. An empty selection offers a new
        /// bucket, and exactly one item offers the lifecycle configuration.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items != null)
            {
                if (items.Length == 0)
                {
                    return new MenuItemCommandBase[]
                               {
                                   null,
                                   new MenuItemCommand<NewBucketCommand>()
                                       {
                                           Text = Properties.Menus.NewBucket,
                                           CanHide = true
                                       }
                               };
                }

                if (items.Length == 1)
                {
                    return new MenuItemCommandBase[]
                                         {
                                             null,
											 new MenuItemCommand<LifecycleConfigCommand>()
                                             {
                                                 Text = Properties.Menus.Lifecycle,
                                                 CanHide = true
                                             }
                                         };
                }
            }

            // Reached for a null array or for two or more items. For example, three selected
            // buckets get no account-level commands.
            return new MenuItemCommandBase[0];
        }

        #endregion

        #region Helpers

        #region Constructors

        /// <summary>
        /// Deserialization constructor for ISerializable. It reads the same "StorageAccount" key
        /// that GetObjectData writes, so the two keys must change together.
        /// </summary>
        protected AccountItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            this.StorageAccount = (IStorageAccount)info.GetValue("StorageAccount", typeof(IStorageAccount));
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// Another AccountItem is compared by account. Any other object falls back to the base
        /// class equality.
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
        /// Hashes only the account, matching Equals, so two items for the same account hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.StorageAccount.GetHashCode();
        }

        #endregion

        public bool Equals(AccountItem other)
        {
            return this.StorageAccount.Equals(other.StorageAccount);
        }

        /// <summary>
        /// Returns null because the account is the top of the hierarchy. BucketItem.GetParent
        /// creates a new AccountItem to climb up to this level.
        /// </summary>
        public ICloudItem GetParent()
        {
            return null;
        }

        #region Serializable

        /// <summary>
        /// Stores only the account, since every other property is derived from it after
        /// deserialization.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("StorageAccount", this.StorageAccount);
        }

        #endregion

        #endregion
    }
}
