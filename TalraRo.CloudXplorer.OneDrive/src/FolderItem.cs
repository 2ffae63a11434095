using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Commands;
using TalraRo.CloudXplorer.OneDrive.Properties;
using Folder = TalraRo.CloudXplorer.OneDrive.Infrastructure.Folder;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// Represents a OneDrive folder.
    /// </summary>
    [Serializable]
    public class FolderItem : StorageItemBase, ICloudFolderItem, IEquatable<FolderItem>, ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// Gets the folder associated with this folder item.
        /// </summary>
        /// <value>An instance of an <see cref="Folder"/>.</value>
        public Folder Folder { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderItem"/> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public FolderItem(Folder folder)
        {
            // A null folder is rejected here, so the members that read Folder need no check.
            if (folder == null) throw new ArgumentNullException("folder");

            Folder = folder;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderItem"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        protected FolderItem(SerializationInfo info, StreamingContext context)
        {
            // Must use the same "Folder" key that GetObjectData writes.
            Folder = (Folder)info.GetValue("Folder", typeof(Folder));
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Folder", Folder);
        }

        /// <summary>
        /// Gets the storage account associated with this folder item.
        /// </summary>
        /// <value></value>
        public IStorageAccount StorageAccount
        {
            get { return Folder.Account; }
        }

        /// <summary>
        /// Gets the item size.
        /// </summary>
        /// <value></value>
        public long? Size
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the item name.
        /// </summary>
        /// <value></value>
        public string Name
        {
            get { return Folder.Name; }
        }

        /// <summary>
        /// Gets the item type.
        /// </summary>
        /// <value></value>
        public string Type
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the last modified date in UTC.
        /// </summary>
        /// <value></value>
        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the prefix.
        /// </summary>
        /// <value>The prefix.</value>
        public string Prefix
        {
            // The prefix is the folder's full path name and may end with '/'; GetRelativePath
            // trims it.
            get { return Folder.Properties.Name; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a virtual item.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is ghost; otherwise, <c>false</c>.
        /// </value>
        public bool IsGhost
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a link.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is link; otherwise, <c>false</c>.
        /// </value>
        public bool IsLink
        {
            // Remote folders are shown as links.
            get { return Folder.Properties.IsRemote; }
        }

        /// <summary>
        /// Gets a relative path to the specified parent item.
        /// </summary>
        /// <param name="parent">The parent item.</param>
        /// <returns>A relative path, otherwise null.</returns>
        public string GetRelativePath(ICloudItem parent)
        {
            // Trims only the trailing slash, so "a/b/" becomes "a/b"; the case is not changed.
            string lowerCasePrefix = Prefix.TrimEnd('/');

            // Relative to the account, or with no parent, the result is the folder's full path.
            if (parent == null || parent is AccountItem)
            {
                return lowerCasePrefix;
            }

            if (parent is FolderItem)
            {
                string parentPath = ((FolderItem)parent).Folder.Properties.Name;

                // The folder must be strictly deeper than the parent. For example, parent "a/" and
                // folder "a/b/" give "b", while the same folder or an unrelated one gives null.
                if (Folder.Properties.Name.Length > parentPath.Length && Folder.Properties.Name.StartsWith(parentPath))
                {
                    return Folder.Properties.Name.Substring(parentPath.Length).TrimEnd('/');
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Gets a list of supported menu items.
        /// </summary>
        /// <param name="items">The items (null indicates all items, empty list indicates no specific selection).</param>
        /// <param name="modifierKeys">The modifier keys.</param>
        /// <returns></returns>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            // null indicates all items
            if (items == null)
            {
                // Unlike AccountItem, a folder adds no entries when no selection is given.
                return new MenuItemCommandBase[0];
            }

            if (items.Length == 0)
            {
                // An empty selection means the folder itself was clicked, so upload and new folder
                // target this folder.
                return new MenuItemCommandBase[] { 
                    new MenuItemCommand<UploadCommand>() { Text = Menus.Upload }, 
                    null,
                    new MenuItemCommand<NewFolderCommand>() { Text = Menus.NewFolder, CanHide = true }
                };
            }

            return new MenuItemCommandBase[0];
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is FolderItem)
            {
                return Equals((FolderItem)obj);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return Folder.GetHashCode();
        }

        /// <summary>
        /// Equals the specified item.
        /// </summary>
        /// <param name="other">The item.</param>
        /// <returns></returns>
        public bool Equals(FolderItem other)
        {
            // Throws if other is null.
            return Folder.Equals(other.Folder);
        }

        /// <summary>
        /// Gets the parent container.
        /// </summary>
        /// <returns>An instance of an <see cref="ICloudItem"/>, otherwise null.</returns>
        public ICloudItem GetParent()
        {
            if (Folder.Parent != null)
            {
                return new FolderItem(Folder.Parent);
            }

            // A top-level folder's parent is the account, not a drive.
            return new AccountItem(Folder.Account);
        }
    }
}
