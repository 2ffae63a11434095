/*
 * Wraps a Folder as a folder item. Name, prefix and account come from the folder, while size, type
 * and modification time are always null. Identity, hashing and serialization delegate to the
 * wrapped Folder. The parent is rebuilt on demand from Folder.Parent or, at the top level, from
 * the account. The class also works out the folder's path under an ancestor and supplies the
 * context-menu commands for the folder view.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.CloudDrive.Commands;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using TalraRo.CloudXplorer.CloudDrive.Properties;

namespace TalraRo.CloudXplorer.CloudDrive
{
    [Serializable]
    public class FolderItem : StorageItemBase, ICloudFolderItem, IEquatable<FolderItem>, ISerializable, IContextMenuBehavior
    {
        public Folder Folder { get; private set; }

        public FolderItem(Folder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            Folder = folder;
        }

        protected FolderItem(SerializationInfo info, StreamingContext context)
        {
            Folder = (Folder)info.GetValue("Folder", typeof(Folder));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Folder", Folder);
        }

        public IStorageAccount StorageAccount
        {
            get { return Folder.Account; }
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

        /// <summary>
        /// The folder's raw stored name. GetRelativePath in both FileItem and FolderItem compares
        /// child names against this value.
        /// </summary>
        public string Prefix
        {
            get { return Folder.Properties.Name; }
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
        /// A null parent and an account parent both give the whole prefix without trailing slashes,
        /// so "docs/sub/" becomes "docs/sub". A folder parent gives the remainder after its prefix:
        /// parent "docs/" and this folder "docs/sub/" give "sub". A parent that is not a strict
        /// prefix, or any other parent kind, gives null.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null || parent is AccountItem)
            {
                return Prefix.TrimEnd('/');
            }

            if (parent is FolderItem)
            {
                var parentPrefix = ((FolderItem)parent).Folder.Properties.Name;

                // The strict length check keeps a folder from being reported relative to itself,
                // which would otherwise return an empty string.
                if (Folder.Properties.Name.Length > parentPrefix.Length && Folder.Properties.Name.StartsWith(parentPrefix, StringComparison.CurrentCulture))
                {
                    return Folder.Properties.Name.Substring(parentPrefix.Length).TrimEnd('/');
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Unlike the account menu, a null items array yields no commands here, and there is no
        /// sign-out entry. An empty array yields upload and new-folder commands split by a null
        /// entry, and a non-empty selection yields none.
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
                    new MenuItemCommand<UploadCommand>{Text = Menus.Upload},
                    null,
                    new MenuItemCommand<NewFolderCommand> {Text = Menus.NewFolder, CanHide = true}
                };
            }

            return new MenuItemCommandBase[0];
        }

        public override bool Equals(object obj)
        {
            // Anything that is not a FolderItem, null included, compares unequal through the
            // reference fallback.
            if (obj is FolderItem) return Equals((FolderItem) obj);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Folder.GetHashCode();
        }

        public bool Equals(FolderItem other)
        {
            return Folder.Equals(other.Folder);
        }

        /// <summary>
        /// Walks one level up, to the parent folder when one is set and otherwise to the account
        /// root.
        /// </summary>
        public ICloudItem GetParent()
        {
            ICloudItem cloudItem;

            if (Folder.Parent != null)
            {
                cloudItem = new FolderItem(Folder.Parent);
            }
            else
            {
                cloudItem = new AccountItem(Folder.Account);
            }

            return cloudItem;
        }
    }
}
