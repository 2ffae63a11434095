/*
 * Wraps an S3Bucket as a serializable tree item: it reports the bucket's name and owning account,
 * leaves size and modification time empty, and builds context menus. Equality and hashing defer to
 * the wrapped bucket, so two items over equal buckets match. GetParent yields a fresh AccountItem
 * for the bucket's account. The serialization constructor and GetObjectData store only the bucket,
 * under a single key.
 */
using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.AmazonS3.Commands;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using Keys = System.Windows.Forms.Keys;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Serializable]
    public class BucketItem : StorageItemBase, ICloudContainerItem, ICloudItem, IEquatable<BucketItem>, ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// Set only in the constructors, and every other member reads through it. The public
        /// constructor rejects null so these reads can rely on it.
        /// </summary>
        public S3Bucket Bucket { get; private set; }

        public BucketItem(S3Bucket bucket)
        {
            if (bucket == null)
            {
                throw new ArgumentNullException("container");
            }
            Bucket = bucket;
        }

        /// <summary>
        /// Runtime-serialization constructor that restores the bucket from the "Bucket" entry
        /// written by GetObjectData, so both must use the same key.
        /// </summary>
        protected BucketItem(SerializationInfo info, StreamingContext context)
        {
            Bucket = (S3Bucket) info.GetValue("Bucket", typeof (S3Bucket));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Bucket", Bucket);
        }

        public IStorageAccount StorageAccount
        {
            get { return Bucket.Account; }
        }

        /// <summary>
        /// A bucket carries no byte count or timestamp here, so Size and LastModifiedUtc both
        /// report null.
        /// </summary>
        public long? Size
        {
            get { return null; }
        }

        public string Name
        {
            get { return Bucket.Name; }
        }

        public string Type
        {
            get { return Resources.Bucket; }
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

        /// <summary>
        /// Builds a new submenu with encrypt and decrypt commands on each call, so each returned
        /// menu array gets its own instances.
        /// </summary>
        private static MenuItemCommandBase GetEncryptionMenu()
        {
            return new MenuItemCommandContainer
            {
                Text = Menus.Encryption,
                Items =
                {
                    new MenuItemCommand<EncryptCommand>{Text = Menus.Encrypt},
                    new MenuItemCommand<DecryptCommand> {Text = Menus.Decrypt}
                }
            };
        }

        private static MenuItemCommandBase GetStorageClassMenu()
        {
            return new MenuItemCommandContainer
            {
                Text = Menus.StorageClass,
                Items =
                {
                    new MenuItemCommand<StandardStorageClassCommand>{Text = Menus.StandardStorageClass},
                    new MenuItemCommand<StandardInfrequentAccessStorageClassCommand>{Text = Menus.StandardInfrequentAccessStorageClass},
                    new MenuItemCommand<ReducedRedandancyStorageClassCommand>{Text = Menus.ReducedStorageClass}
                }
            };
        }

        /// <summary>
        /// Chooses the menu by the items argument. Null gives bucket-level policy entries plus the
        /// encryption and storage-class submenus. An empty array gives upload and new-folder
        /// entries. Any non-empty array gives recover, the two submenus and restore, and its
        /// contents are not inspected. Null entries sit between groups of commands.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items == null)
            {
                return new MenuItemCommandBase[]
                {
                    null,
                    new MenuItemCommand<EncryptionPolicyCommand> {Text = Menus.EncryptionPolicy, CanHide = true},
                    null,
                    new MenuItemCommand<LifecycleConfigCommand> {Text = Menus.LifecyclePolicy, CanHide = true},
                    null,
                    GetEncryptionMenu(),
                    GetStorageClassMenu()
                };
            }

            if (items.Length == 0)
            {
                return new MenuItemCommandBase[]
                {
                    new MenuItemCommand<UploadCommand> {Text = Menus.Upload},
                    null,
                    new MenuItemCommand<NewFolderCommand> {Text = Menus.NewFolder, CanHide = true}
                };    
            }

            return new MenuItemCommandBase[]
            {
                null,
                new MenuItemCommand<RecoverCommand> {Text = Menus.Recover, CanHide = true},
                null,
                GetEncryptionMenu(),
                GetStorageClassMenu(),
                null,
                new MenuItemCommand<RestoreCommand> {Text = Menus.Restore, CanHide = true}
            };
        }

        /// <summary>
        /// Any BucketItem goes to the typed Equals, which compares buckets; other objects fall back
        /// to the base's reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is BucketItem ? Equals((BucketItem) obj) : base.Equals(obj);
        }

        /// <summary>
        /// Hashes the bucket so the hash agrees with Equals, which also compares only buckets.
        /// </summary>
        public override int GetHashCode()
        {
            return Bucket.GetHashCode();
        }

        public bool Equals(BucketItem other)
        {
            return Bucket.Equals(other.Bucket);
        }

        /// <summary>
        /// Builds a new AccountItem for the bucket's account on each call; no parent reference is
        /// kept.
        /// </summary>
        public ICloudItem GetParent()
        {
            return new AccountItem(StorageAccount);
        }
    }
}
