/*
 * Represents a virtual folder inside a bucket, identified by its key prefix, so the explorer can
 * show, compare and serialize it and compute its path below an ancestor. All state lives in the
 * wrapped GsFolder, and the account is reached through the folder's bucket. GetParent climbs to
 * the parent folder, or to the bucket for a top-level folder. GetRelativePath strips the
 * ancestor's prefix and any trailing slash. GetMenuItems offers upload and new folder for an empty
 * selection and restore for selected items.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Commands;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using Properties = TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    [Serializable]
    public class FolderItem : StorageItemBase, ICloudFolderItem, IEquatable<FolderItem>, System.Runtime.Serialization.ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// Set only by the constructors. Equality, hashing and serialization all go through it.
        /// </summary>
        public GsFolder Folder { get; private set; }

        public FolderItem(GsFolder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            Folder = folder;
        }
        
        /// <summary>
        /// Reached in two hops, from folder to bucket to account.
        /// </summary>
        public IStorageAccount StorageAccount
        {
            get
            {
                return Folder.Bucket.Account;
            }
        }

        #region ICloudFolderItem Members

        public long? Size
        {
            get
            {
                return null;
            }
        }

        public string Name
        {
            get
            {
                return Folder.Name;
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

        /// <summary>
        /// The full key prefix from the bucket root, which GetRelativePath compares against an
        /// ancestor folder's prefix.
        /// </summary>
        public string Prefix
        {
            get { return Folder.Prefix; }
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
        /// Returns the folder's path below the given ancestor without trailing slashes. Returns
        /// null when a folder parent is not an ancestor, or when the parent is another kind of
        /// item.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            // With no parent or a bucket parent, the whole prefix is the path: "photos/2020/"
            // becomes "photos/2020".
            if (parent == null)
            {
                return Prefix.TrimEnd('/');
            }

            if (parent is BucketItem)
            {
                return Prefix.TrimEnd('/');
            }

            if (parent is FolderItem)
            {
                string parentPrefix = ((FolderItem)parent).Folder.Prefix;
                // The strict length check excludes the folder itself, so a parent with the same
                // prefix yields null instead of an empty path. For example, prefix "a/b/c/" under
                // parent "a/" gives "b/c".
                if (Folder.Prefix.Length > parentPrefix.Length && Folder.Prefix.StartsWith(parentPrefix, StringComparison.CurrentCulture))
                {
                    return Folder.Prefix.Substring(parentPrefix.Length).TrimEnd('/');
                }

                // The given folder is not an ancestor; for example, "x/" is not a prefix of
                // "a/b/".
                return null;
            }

            return null;
        }

        /// <summary>
        /// Unlike BucketItem, a null array gives an empty menu here rather than the lifecycle
        /// command. An empty selection gives upload and new folder, and any non-empty selection
        /// gives restore.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items == null)
            {
                return new MenuItemCommandBase[0];
            }
            if (items.Length == 0)
            {
                return new MenuItemCommandBase[]
                                     {
                                         new MenuItemCommand<UploadCommand>()
                                             {
                                                 Text = Properties.Menus.Upload,
                                             },
                                         null,
                                         new MenuItemCommand<NewFolderCommand>()
                                             {
                                                 Text = Properties.Menus.NewFolder,
                                                 CanHide = true
                                             },
                                     };
            }

            return new MenuItemCommandBase[]
                       {
                           null,
                           new MenuItemCommand<RestoreCommand>()
                               {
                                   Text = Properties.Menus.Restore,
                                   CanHide = true
                               }
                       };
        }

        #endregion

        #region Helpers

        #region Constructors

        /// <summary>
        /// Deserialization counterpart of GetObjectData, sharing the key "Folder".
        /// </summary>
        protected FolderItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            this.Folder = (GsFolder)info.GetValue("Folder", typeof(GsFolder));
        }

        #endregion

        #region IEquatable

        public override bool Equals(object obj)
        {
            if (obj is FolderItem)
            {
                return Equals((FolderItem)obj);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Uses only the folder, matching Equals, so equal items hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Folder.GetHashCode();
        }

        #endregion

        public bool Equals(FolderItem other)
        {
            return Folder.Equals(other.Folder);
        }

        /// <summary>
        /// Creates a new item on every call: the parent folder when there is one, otherwise the
        /// bucket. A top-level folder's parent is therefore a BucketItem.
        /// </summary>
        public ICloudItem GetParent()
        {
            ICloudItem parent;
            if (Folder.Parent != null)
            {
                parent = new FolderItem(Folder.Parent);
            }
            else
            {
                parent = new BucketItem(Folder.Bucket);
            }
            return parent;
        }

        #region Serializable

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Folder", Folder);
        }

        #endregion

        #endregion
    }
}
