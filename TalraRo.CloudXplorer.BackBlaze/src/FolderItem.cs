/*
 * Wraps a B2Folder, a prefix-defined folder inside a bucket, as a folder item. The account is
 * reached through Folder.Bucket.Account. GetRelativePath gives this folder's path below a given
 * ancestor by removing the ancestor's prefix. GetParent walks up one level, to the parent folder
 * or, at the top, to the bucket. Equality, hashing and serialization all go through the wrapped
 * Folder.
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
    public class FolderItem : StorageItemBase, ICloudFolderItem, IEquatable<FolderItem>, ISerializable, IContextMenuBehavior
    {
        public B2Folder Folder { get; private set; }

        public FolderItem(B2Folder folder)
        {
            // Nearly every member reads Folder, so null is rejected here.
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            Folder = folder;
        }

        /// <summary>
        ///     Used for deserialization.
        /// </summary>
        protected FolderItem(SerializationInfo info, StreamingContext context)
        {
            // The key must match the one written in GetObjectData.
            Folder = (B2Folder)info.GetValue("Folder", typeof(B2Folder));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Folder", Folder);
        }

        #region ICloudItem Members

        public IStorageAccount StorageAccount
        {
            get { return Folder.Bucket.Account; }
        }

        public long? Size
        {
            get { return null; }
        }

        public string Name
        {
            get { return Folder.Name; }
        }

        public string Type
        {
            get { return null; }
        }

        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        public string Prefix
        {
            get { return Folder.Prefix; }
        }

        public bool IsGhost
        {
            get { return false; }
        }

        public bool IsLink
        {
            get { return false; }
        }  

        public string GetRelativePath(ICloudItem parent)
        {
            // With no parent, the whole prefix minus trailing slashes is returned, for example
            // "photos/2020/" gives "photos/2020".
            if (parent == null)
            {
                // Must be root (in which case Name and Relative path will always be the same.
                return Prefix.TrimEnd('/');
            }

            // Under a bucket the full prefix is the path. This branch does not check that the
            // bucket is the one holding this folder.
            if (parent is BucketItem)
            {
                return Prefix.TrimEnd('/');
            }

            if (parent is FolderItem)
            {
                // Any deeper descendant qualifies, not only a direct child. For example, parent
                // "photos/" and this "photos/2020/raw/" give "2020/raw".
                var parentFolder = ((FolderItem)parent).Folder;
                var parentPrefix = parentFolder.Prefix;

                // If the parent is the parent of this folder, we need to proceed.
                if (Folder.Prefix.Length > parentPrefix.Length && Folder.Prefix.StartsWith(parentPrefix, StringComparison.CurrentCulture))
                {
                    return Folder.Prefix.Substring(parentPrefix.Length).TrimEnd('/');
                }
                
                // A folder that is not under this parent has no relative path, so null is
                // returned.
                return null;
            }

            // Break, because in GVS, the parent may not be the same storage, in which
            // case the path is irrelevant.
            return null;
        }
        #endregion

        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            // A null item array yields an empty menu.
            if (items == null)
            {
                return new MenuItemCommandBase[0];
            }

            // An empty array offers Upload and New Folder, the same entries as BucketItem.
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
            var folder = obj as FolderItem;
            if (folder != null)
            {
                return Equals(folder);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashing the folder keeps GetHashCode consistent with Equals(FolderItem).
            return Folder.GetHashCode();
        }

        #region IEquatable<FolderItem> Members

        public bool Equals(FolderItem other)
        {
            return Folder.Equals(other.Folder);
        }

        #endregion

        public ICloudItem GetParent()
        {
            // A null Parent marks a folder directly under the bucket, so the parent becomes a
            // BucketItem. Either way a new instance is built on each call.
            return Folder.Parent != null
                ? new FolderItem(Folder.Parent)
                : (ICloudItem)new BucketItem(Folder.Bucket);
        }
    }
}
