/*
 * Wraps a B2Bucket as a container item under an account. The account is always read through
 * Bucket.Account and is never stored separately. Equality and hashing go to the wrapped bucket.
 * GetParent builds a fresh AccountItem around that account, and that item matches other items for
 * the same account through AccountItem's account-based equality. Serialization stores only the
 * bucket, under the "Bucket" key.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.BackBlaze.Commands;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze
{
    [Serializable]
    public class BucketItem : StorageItemBase, ICloudContainerItem, IEquatable<BucketItem>, ISerializable, IContextMenuBehavior
    {
        public B2Bucket Bucket { get; private set; }

        public BucketItem(B2Bucket bucket)
        {
            // Every member except the menu reads Bucket, so null is rejected up front.
            if (bucket == null)
            {
                throw new ArgumentNullException("container");
            }

            Bucket = bucket;
        }

        /// <summary>
        ///     Used for deserialization.
        /// </summary>
        protected BucketItem(SerializationInfo info, StreamingContext context)
        {
            // The key must match the one written in GetObjectData.
            Bucket = (B2Bucket)info.GetValue("Bucket", typeof(B2Bucket));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Bucket", Bucket);
        }

        #region ICloudItem Members

        public IStorageAccount StorageAccount
        {
            // Derived from the bucket, so it cannot disagree with the bucket's own account.
            get { return Bucket.Account; }
        }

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
            // A fixed resource string, the same for every bucket.
            get { return Properties.Resources.Bucket; }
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
            // A null item array yields an empty menu.
            if (items == null)
            {
                return new MenuItemCommandBase[0];
            }

            // An empty array offers Upload and New Folder. A selection of one or more items yields
            // an empty menu.
            if (items.Length == 0)
            {
                return new MenuItemCommandBase[] {
                    new MenuItemCommand<UploadCommand>() {Text = Properties.Menus.Upload},
                    null,
                    new MenuItemCommand<NewFolderCommand>() {Text = Properties.Menus.NewFolder, CanHide = true}
                };
            }

            return new MenuItemCommandBase[0];
        }

        public override bool Equals(object obj)
        {
            var bucket = obj as BucketItem;
            if (bucket != null)
            {
                return Equals(bucket);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashing the bucket keeps GetHashCode consistent with Equals(BucketItem).
            return Bucket.GetHashCode();
        }

        #region IEquatable<BucketItem> Members

        public bool Equals(BucketItem other)
        {
            return Bucket.Equals(other.Bucket);
        }

        #endregion

        public ICloudItem GetParent()
        {
            // A new AccountItem is built on each call. Callers comparing parents must use Equals,
            // not reference identity.
            return new AccountItem(StorageAccount);
        }
    }
}
