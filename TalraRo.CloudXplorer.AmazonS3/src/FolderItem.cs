/*
 * Wraps an S3Folder as a folder node in the explorer tree, taking its name, prefix and owning
 * account from the folder and the folder's bucket. Identity follows the wrapped folder, which the
 * equality and hash code members compare. GetRelativePath turns the folder's key prefix into a
 * path relative to a bucket or an enclosing folder. GetParent walks upward by wrapping the parent
 * folder or, at the top, the bucket, and GetMenuItems builds the context menu from the number of
 * items passed. Serialization stores only the folder, under one key.
 */
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AmazonS3.Commands;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Properties;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Serializable]
    public class FolderItem : StorageItemBase, ICloudFolderItem, ICloudItem, IEquatable<FolderItem>, ISerializable, IContextMenuBehavior
    {
        public S3Folder Folder { get; private set; }

        public FolderItem(S3Folder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            this.Folder = folder;
        }

        /// <summary>
        /// Reads the folder under the key that GetObjectData writes. This path does not repeat the
        /// public constructor's null check.
        /// </summary>
        protected FolderItem(SerializationInfo info, StreamingContext context)
        {
            this.Folder = (S3Folder)info.GetValue("Folder", typeof(S3Folder));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Folder", this.Folder);
        }

        /// <summary>
        /// The account is not stored here; it is read through the folder's bucket on each access.
        /// </summary>
        public IStorageAccount StorageAccount
        {
            get { return Folder.Bucket.Account; }
        }

        public long? Size
        {
            get
            { return null; }
        }

        public string Name
        {
            get { return this.Folder.Name; }
        }

        public string Type
        {
            get
            { return null; }
        }

        public DateTime? LastModifiedUtc
        { get { return null; } }

        public string Prefix
        {
            get
            { return this.Folder.Prefix; }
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
        /// With no parent, or with a bucket parent, this returns the prefix without its trailing
        /// slash. For a folder parent it cuts off the parent's prefix: parent "photos/" and this
        /// prefix "photos/2020/" give "2020". A prefix equal to the parent's, a prefix outside it
        /// under the culture-sensitive comparison, or any other parent type yields null.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null)
            {
                return this.Prefix.TrimEnd('/');
            }
            else if (parent is BucketItem)
            {
                return this.Prefix.TrimEnd('/');
            }
            else if (parent is FolderItem)
            {
                string folderPrefix = ((FolderItem)parent).Folder.Prefix;

                // The strict length test rejects a folder compared with itself, so a folder is
                // never treated as its own descendant with an empty path.
                if (this.Folder.Prefix.Length > folderPrefix.Length
                    && this.Folder.Prefix.StartsWith(folderPrefix, StringComparison.CurrentCulture))
                {
                    return this.Folder.Prefix.Substring(folderPrefix.Length).TrimEnd('/');
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Null items give an empty menu, and zero items offer upload and new folder. One or more
        /// items get the recover, encryption, storage class and restore commands, with null slots
        /// between the groups.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items == null)
            {
                return new MenuItemCommandBase[0];
            }
            else if (items.Length == 0)
            {
                return new MenuItemCommandBase[3] {
                        new MenuItemCommand<UploadCommand> { Text = Menus.Upload },
                        null,
                        new MenuItemCommand<NewFolderCommand> { Text = Menus.NewFolder, CanHide = true }
                    };
            }
            else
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

                return new MenuItemCommandBase[7] {
                        null,
                        new MenuItemCommand<RecoverCommand> { Text = Menus.Recover, CanHide = true },
                        null,
                        encryptionMenu,
                        storageClassMenu,
                        null,
                        new MenuItemCommand<RestoreCommand> { Text = Menus.Restore, CanHide = true }
                    };
            }
        }

        public override bool Equals(object obj)
        {
            return obj is FolderItem ? this.Equals((FolderItem)obj) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.Folder.GetHashCode();
        }

        public bool Equals(FolderItem other)
        {
            return this.Folder.Equals(other.Folder);
        }

        /// <summary>
        /// A new wrapper is built on every call, so callers that compare parents should use Equals,
        /// which compares the wrapped folders, rather than references.
        /// </summary>
        public ICloudItem GetParent()
        {
            return Folder.Parent != null ? (ICloudItem)new FolderItem(Folder.Parent) :
                new BucketItem(Folder.Bucket);
        }
    }
}
