/*
 * Wraps a single IStorageAccount as the root node of the S3 item tree, exposing it through the
 * shared cloud-item interfaces so the explorer can show it, compare it, serialize it and build its
 * context menu. Its identity comes entirely from the wrapped account: Name is the account's
 * ToString, and equality and hash codes defer to the account, so two wrappers around equal
 * accounts count as the same item. Size, type and modification time are always null, the item is
 * never a ghost or a link, and it has no parent. Serialization stores and restores only the
 * account, under one key.
 */
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AmazonS3.Commands;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Properties;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Serializable]
    public class AccountItem : StorageItemBase, ICloudAccountItem, ICloudItem, IEquatable<AccountItem>, ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// The null check protects the members below, since Name, GetHashCode and Equals all use
        /// StorageAccount without testing it.
        /// </summary>
        public AccountItem(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            StorageAccount = account;
        }

        /// <summary>
        /// Reads the account under the same key that GetObjectData writes, so renaming the key on
        /// one side only breaks the round trip. This path skips the public constructor's null
        /// check.
        /// </summary>
        protected AccountItem(SerializationInfo info, StreamingContext context)
        {
            StorageAccount = (IStorageAccount)info.GetValue("StorageAccount", typeof(IStorageAccount));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("StorageAccount", StorageAccount);
        }

        public IStorageAccount StorageAccount { get; private set; }

        public long? Size
        {
            get
            { return null; }
        }

        public string Name
        {
            get { return StorageAccount.ToString(); }
        }

        public string Type
        {
            get
            { return null; }
        }

        public DateTime? LastModifiedUtc
        {
            get
            { return null; }
        }

        public bool IsGhost
        {
            get
            { return false; }
        }

        public bool IsLink
        {
            get
            { return false; }
        }

        /// <summary>
        /// Picks the menu by how many items are passed. Null, or more than one item, yields an
        /// empty array. Zero items offers only the new bucket command. Exactly one item offers the
        /// encryption policy, lifecycle policy, encryption and storage class commands, with null
        /// slots between the groups.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items != null)
            {
                if (items.Length == 0)
                {
                    return new MenuItemCommandBase[2] {
                        null,
                        new MenuItemCommand<NewBucketCommand> { Text = Menus.NewBucket, CanHide = true }
                    };
                }

                if (items.Length == 1)
                {
                    var encryptionMenu = new MenuItemCommandContainer
                    {
                        Text = Menus.Encryption,
                        Items = { new MenuItemCommand<EncryptCommand> { Text = Menus.Encrypt }, new MenuItemCommand<DecryptCommand> { Text = Menus.Decrypt } }
                    };

                    var storageClassMenu = new MenuItemCommandContainer
                    {
                        Text = Menus.StorageClass,
                        Items = {
                            new MenuItemCommand<StandardStorageClassCommand> { Text = Menus.StandardStorageClass },
                            new MenuItemCommand<StandardInfrequentAccessStorageClassCommand> { Text = Menus.StandardInfrequentAccessStorageClass },
                            new MenuItemCommand<ReducedRedandancyStorageClassCommand> { Text = Menus.ReducedStorageClass }
                        }
                    };

                    // The declared length must match the seven initializers. Both submenus are
                    // built new on each call, so no menu objects are shared between calls.
                    return new MenuItemCommandBase[7] {
                        null,
                        new MenuItemCommand<EncryptionPolicyCommand> { Text = Menus.EncryptionPolicy, CanHide = true },
                        null,
                        new MenuItemCommand<LifecycleConfigCommand> { Text = Menus.LifecyclePolicy, CanHide = true },
                        null,
                        encryptionMenu,
                        storageClassMenu
                    };
                }
            }
            return new MenuItemCommandBase[0];
        }

        /// <summary>
        /// Any AccountItem is compared by its account, and other objects fall back to the base
        /// class comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is AccountItem ? this.Equals((AccountItem)obj) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.StorageAccount.GetHashCode();
        }

        public bool Equals(AccountItem other)
        {
            return this.StorageAccount.Equals(other.StorageAccount);
        }

        public ICloudItem GetParent()
        { return null; }
    }
}
