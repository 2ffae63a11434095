using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// Represents a file inside a datalake store.
    /// </summary>
    /// <seealso cref="StorageItemBase" />
    /// <seealso cref="Common.Storage.ICloudBlobItem" />
    /// <seealso cref="System.IEquatable{FileItem}" />
    /// <seealso cref="ISerializable" />
    [Serializable]
    public class FileItem : StorageItemBase, ICloudBlobItem, IEquatable<FileItem>, ISerializable, IGetRange
    {
        /// <summary>
        /// Gets the file.
        /// </summary>
        /// <value>
        /// The file.
        /// </value>
        public File File { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileItem" /> class.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <exception cref="System.ArgumentNullException">file</exception>
        public FileItem(File file)
        {
            // The file backs every property of this item, so a null one is rejected at once.
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            this.File = file;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileItem" /> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        protected FileItem(SerializationInfo info, StreamingContext context)
        {
            // Must match the "File" key written in GetObjectData.
            this.File = (File)info.GetValue("File", typeof(File));
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("File", this.File);
        }

        /// <summary>
        /// Gets the storage account.
        /// </summary>
        /// <value>
        /// The storage account.
        /// </value>
        public IStorageAccount StorageAccount
        {
            get { return this.File.Account; }
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public long? Size
        {
            // Null when the file's properties have no length; Length below maps that case to 0.
            get { return File.Properties.Length; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return this.File.Name; }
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
            get { return this.File.Properties.LastModifiedUtc; }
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
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is FileItem)
            {
                return this.Equals((FileItem)obj);
            }

            // Non-FileItem objects fall back to reference equality.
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
            return this.File.GetHashCode();
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(FileItem other)
        {
            // Throws if other is null.
            return this.File.Equals(other.File);
        }

        /// <summary>
        /// Gets a flag indicating whether this item is a placeholder, for example a file/folder/container that does not actually exist,
        /// but has children.
        /// </summary>
        public bool IsPlaceholder
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the parent, null will be returned if this is the top-most item.
        /// </summary>
        /// <returns></returns>
        public virtual ICloudItem GetParent()
        {
            // A file without a parent folder sits directly under the account.
            if (this.File.Parent != null)
            {
                return new FolderItem(this.File.Parent);
            }

            return new AccountItem(this.File.Account);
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
            // With no parent, only the file's own name is returned.
            if (parent == null)
            {
                return this.Name;
            }

            // Relative to the account, the file's full path is used.
            if (parent is AccountItem)
            {
                return this.File.Path;
            }

            if (parent is FolderItem)
            {
                string folderName = ((FolderItem)parent).Folder.Properties.Name;
                // The file's name must be strictly longer than the folder's and start with it, so
                // the folder itself or an unrelated folder gives null. For example, folder "a/"
                // and file "a/x.txt" give "x.txt". The comparison is culture-sensitive.
                if (this.File.Properties.Name.Length > folderName.Length && this.File.Properties.Name.StartsWith(folderName, StringComparison.CurrentCulture))
                {
                    return this.File.Properties.Name.Substring(folderName.Length);
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        public long Length
        {
            // A missing length is reported as 0.
            get { return this.File.Properties.Length.GetValueOrDefault(); }
        }

        /// <summary>
        /// Gets the range.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <param name="useEtag">if set to <c>true</c> <c>useEtag</c>.</param>
        public void GetRange(System.IO.Stream stream, long offset, long length, bool useEtag)
        {
            // Passes the call straight to the file, including the useEtag flag.
            this.File.GetRange(stream, offset, length, useEtag);
        }
    }
}
