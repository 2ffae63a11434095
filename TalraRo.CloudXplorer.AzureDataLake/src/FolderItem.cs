using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Azure.DataLake.Commands;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// Represents a folder with a datalake store.
    /// </summary>
    /// <seealso cref="TalraRo.CloudXplorer.Azure.DataLake.StorageItemBase" />
    /// <seealso cref="TalraRo.CloudXplorer.Common.Storage.ICloudFolderItem" />
    /// <seealso cref="System.IEquatable{FolderItem}" />
    /// <seealso cref="ISerializable" />
    /// <seealso cref="IContextMenuBehavior" />
    [Serializable]
    public class FolderItem : StorageItemBase, ICloudFolderItem, IEquatable<FolderItem>, ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// Gets the folder.
        /// </summary>
        /// <value>
        /// The folder.
        /// </value>
        public Folder Folder
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderItem" /> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <exception cref="System.ArgumentNullException">folder</exception>
        public FolderItem(Folder folder)
        {
            // The folder supplies the account, prefix and equality, so it must be set.
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            this.Folder = folder;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderItem" /> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        protected FolderItem(SerializationInfo info, StreamingContext context)
        {
            // Must match the "Folder" key written in GetObjectData.
            this.Folder = (Folder)info.GetValue("Folder", typeof(Folder));
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Folder", this.Folder);
        }

        /// <summary>
        /// Gets the storage account.
        /// </summary>
        /// <value>
        /// The storage account.
        /// </value>
        public IStorageAccount StorageAccount
        {
            get { return this.Folder.Account; }
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public long? Size
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return this.Folder.Name; }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the last modified date.
        /// </summary>
        /// <value>
        /// The last modified date.
        /// </value>
        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the prefix.
        /// </summary>
        /// <value>
        /// The prefix.
        /// </value>
        public string Prefix
        {
            // The prefix is the folder's full name from its properties, which can end in "/".
            // GetRelativePath trims that slash.
            get { return this.Folder.Properties.Name; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ghost, for example if the policy being delete protected 
        /// then the file will be marked as a ghost in the list view to indicate that it's marked for deletion.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ghost; otherwise, <c>false</c>.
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
            get { return false; }
        }

        /// <summary>
        /// Gets the relative path to the specified parent.
        /// <para>Returns null if parent is not null, not an account nor a folder.</para>
        /// </summary>
        /// <param name="parent">The parent item.</param>
        /// <returns>
        /// The relative path.
        /// </returns>
        public string GetRelativePath(ICloudItem parent)
        {
            // With no parent or an account parent, the whole prefix is returned without its
            // trailing slash, for example "a/b/" becomes "a/b".
            if (parent == null || parent is AccountItem)
            {
                return this.Prefix.TrimEnd('/');
            }

            if (parent is FolderItem)
            {
                string folderName = ((FolderItem)parent).Folder.Properties.Name;
                // Same strict-prefix rule as for files: folder "a/" and child "a/b/" give "b",
                // while equal or unrelated names give null.
                if (this.Folder.Properties.Name.Length > folderName.Length && this.Folder.Properties.Name.StartsWith(folderName, StringComparison.CurrentCulture))
                {
                    return this.Folder.Properties.Name.Substring(folderName.Length).TrimEnd('/');
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Gets the menu items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="modifierKeys">The modifier keys.</param>
        /// <returns></returns>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            // Unlike an account, a folder offers no menu for a null selection.
            if (items == null)
            {
                return new MenuItemCommandBase[0];
            }

            // An empty selection gets the upload and new-folder commands, with a null entry
            // between them.
            if (items.Length == 0)
            {
                return new MenuItemCommandBase[]
                    {
                        new MenuItemCommand<UploadCommand>
                            {
                                Text = Properties.Menus.Upload,
                            },
                        null,
                        new MenuItemCommand<NewFolderCommand>
                            {
                                Text = Properties.Menus.NewFolder,
                                CanHide = true
                            },
                    };
            }

            return new MenuItemCommandBase[0];
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is FolderItem)
            {
                return this.Equals((FolderItem)obj);
            }

            // Non-FolderItem objects fall back to reference equality.
            return base.Equals(obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            return this.Folder.GetHashCode();
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(FolderItem other)
        {
            // Throws if other is null.
            return this.Folder.Equals(other.Folder);
        }

        /// <summary>
        /// Gets the parent, null will be returned if this is the top-most item.
        /// </summary>
        /// <returns></returns>
        public ICloudItem GetParent()
        {
            // A folder without a parent folder is shown directly under the account.
            if (this.Folder.Parent != null)
            {
                return new FolderItem(this.Folder.Parent);
            }

            return new AccountItem(this.Folder.Account);
        }
    }
}
