/*
 * Wraps one Drive Folder as a tree node with no size or date. Prefix is the folder's
 * Properties.Name, and IsLink reports whether the folder is shared. Equality and hashing defer to
 * the wrapped Folder, and binary serialization stores it under "Folder". GetParent and
 * GetRelativePath walk and name the hierarchy the same way the file item does. GetMenuItems
 * chooses context-menu commands by what it is given: null, an empty selection, or selected items.
 */
namespace TalraRo.CloudXplorer.GoogleDrive
{
    using System;
    using System.Runtime.Serialization;
    using System.Windows.Forms;

    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Common.Behaviors;
    using TalraRo.CloudXplorer.Common.Commands;
    using TalraRo.CloudXplorer.GoogleDrive.Commands;
    using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

    [Serializable]
    public class FolderItem : StorageItemBase, ICloudFolderItem, ISerializable, IEquatable<FolderItem>, IContextMenuBehavior
    {
        #region Properties

        public Folder Folder { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The null check keeps Folder non-null, which every member below dereferences.
        /// </summary>
        public FolderItem(Folder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            this.Folder = folder;
        }

        /// <summary>
        /// Deserialization constructor; it reads the "Folder" entry written by GetObjectData, so
        /// the keys must match.
        /// </summary>
        protected FolderItem(SerializationInfo info, StreamingContext context)
        {
            this.Folder = (Folder)info.GetValue("Folder", typeof(Folder));
        }

        #endregion

        #region ISerializable Implementation

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Folder", this.Folder);
        }

        #endregion

        #region ICloudFolderItem Implementation

        public IStorageAccount StorageAccount
        {
            get
            {
                return Folder.Account;
            }
        }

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
        /// The folder's full name, used as the prefix that child names start with when relative
        /// paths are computed.
        /// </summary>
        public string Prefix
        {
            get
            {
                return Folder.Properties.Name;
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
                return Folder.Properties.IsShared;
            }
        }

        /// <summary>
        /// With no parent or an account parent, this returns the whole prefix without trailing
        /// slashes. Under a folder whose name is a strict prefix, it returns the rest of the name,
        /// also trimmed. For example, parent "docs/" and this folder "docs/pics/" give "pics". A
        /// folder outside the parent, or any other parent type, gives null.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null || parent is AccountItem)
            {
                return Prefix.TrimEnd('/');
            }

            FolderItem folderItem = parent as FolderItem;
            if (folderItem != null)
            {
                string prefix = folderItem.Folder.Properties.Name;
                if (Folder.Properties.Name.Length > prefix.Length && Folder.Properties.Name.StartsWith(prefix, StringComparison.CurrentCulture))
                {
                    return Folder.Properties.Name.Substring(prefix.Length).TrimEnd('/');
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// A null items gives a leading null entry and a hideable Sharing command. An empty array
        /// gives Upload, a null entry and a hideable New Folder. Any other array gives a leading
        /// null entry, then hideable Sharing and Revisions commands.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items == null)
            {
                return new MenuItemCommandBase[]
                    {
                        null,
                        new MenuItemCommand<PermissionsCommand>() {
                            Text = Properties.Menus.Sharing,
                            CanHide = true,
                        },
                    };
            }

            if (items.Length == 0)
            { 
                return new MenuItemCommandBase[]
                       {
                           new MenuItemCommand<UploadCommand>() {
                               Text = Properties.Menus.Upload,
                           },
                           null,
                           new MenuItemCommand<NewFolderCommand>() {
                               Text = Properties.Menus.NewFolder,
                               CanHide = true,
                           },
                       };
            }

            return new MenuItemCommandBase[]
                {
                    null,
                    new MenuItemCommand<PermissionsCommand>() {
                        Text = Properties.Menus.Sharing,
                        CanHide = true,
                    },
                    new MenuItemCommand<RevisionsCommand>() {
                        Text = Properties.Menus.Revisions,
                        CanHide = true,
                    }, 
                };
        }
        #endregion

        #region IEquatable Implementation

        /// <summary>
        /// Another FolderItem compares by its Folder; anything else falls back to reference
        /// equality from object.
        /// </summary>
        public override bool Equals(object obj)
        {
            FolderItem folder = obj as FolderItem;
            if (folder != null)
            {
                return Equals(folder);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes through Folder so it stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Folder.GetHashCode();
        }

        public bool Equals(FolderItem other)
        {
            return this.Folder.Equals(other.Folder);
        }

        #endregion

        #region IHierarchicalCloudItem Implementation

        /// <summary>
        /// A folder with no Parent is at the account root, so its parent is an AccountItem; a new
        /// wrapper is made on each call.
        /// </summary>
        public ICloudItem GetParent()
        {
            if (Folder.Parent != null)
            {
                return new FolderItem(Folder.Parent);
            }

            return new AccountItem(Folder.Account);
        }

        #endregion
    }
}
