using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Properties;
using File = TalraRo.CloudXplorer.OneDrive.Infrastructure.File;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// Represents a file.
    /// </summary>
    [Serializable]
    public class FileItem : StorageItemBase, ICloudBlobItem, IEquatable<FileItem>, ISerializable, IGetRange
    {
        /// <summary>
        /// Gets the file associated with this file item.
        /// </summary>
        /// <value>An instance of a <see cref="File"/>.</value>
        public File File { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileItem"/> class.
        /// </summary>
        /// <param name="file">The file.</param>
        public FileItem(File file)
        {
            // A null file is rejected here, so the members that read File need no check.
            if (file == null) throw new ArgumentNullException("file");

            File = file;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileItem"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        protected FileItem(SerializationInfo info, StreamingContext context)
        {
            // Must use the same "File" key that GetObjectData writes.
            File = (File)info.GetValue("File", typeof(File));
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("File", File);
        }

        /// <summary>
        /// Gets the storage account associated with this file item.
        /// </summary>
        /// <value></value>
        public IStorageAccount StorageAccount
        {
            get { return File.Account; }
        }

        /// <summary>
        /// Gets the item size.
        /// </summary>
        /// <value></value>
        public long? Size
        {
            // Null when the file's length is not known; Length below reports 0 in that case.
            get { return File.Properties.Length; }
        }

        /// <summary>
        /// Gets the item name.
        /// </summary>
        /// <value></value>
        public string Name
        {
            get { return File.Name; }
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
            get { return File.Properties.LastModifiedUtc; }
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
            get { return false; }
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
            if (obj is FileItem)
            {
                return Equals((FileItem)obj);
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
            return File.GetHashCode();
        }

        /// <summary>
        /// Equals the specified item.
        /// </summary>
        /// <param name="other">The item.</param>
        /// <returns></returns>
        public bool Equals(FileItem other)
        {
            return File.Equals(other.File);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a placeholder.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is placeholder; otherwise, <c>false</c>.
        /// </value>
        public bool IsPlaceholder
        {
            get { return false; }
        }
        
        /// <summary>
        /// Gets the parent container.
        /// </summary>
        /// <returns>An instance of an <see cref="ICloudItem"/>, otherwise null.</returns>
        public virtual ICloudItem GetParent()
        {
            // A file with no parent folder sits at the account root.
            if (File.Parent != null)
            {
                return new FolderItem(File.Parent);
            }

            return new AccountItem(File.Account);
        }

        /// <summary>
        /// Gets a relative path to the specified parent container item.
        /// </summary>
        /// <param name="parent">The parent container.</param>
        /// <returns>A relative path, otherwise null.</returns>
        public string GetRelativePath(ICloudItem parent)
        {
            // With no parent given, only the file name is returned.
            if (parent == null)
            {
                return Name;
            }

            if (parent is AccountItem)
            {
                // Relative to the account, the result is the file's full path.
                return File.Path;
            }

            if (parent is FolderItem)
            {
                string folderName = ((FolderItem)parent).Folder.Properties.Name;

                // The name must be strictly longer than the folder name and start with it. For
                // example, folder "a/" and file "a/b.txt" give "b.txt", while a file outside the
                // folder gives null. The comparison is culture-sensitive and case-sensitive.
                if (File.Properties.Name.Length > folderName.Length && File.Properties.Name.StartsWith(folderName))
                {
                    return File.Properties.Name.Substring(folderName.Length);
                }
                
                return null;
            }

            return null;
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        public long Length
        {
            // Reports 0 when the size is unknown, so readers must not take 0 as proof of an empty
            // file.
            get { return File.Properties.Length.GetValueOrDefault(); }
        }

        /// <summary>
        /// Gets a range in bytes as a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <param name="useEtag">if set to <c>true</c> [use etag].</param>
        public void GetRange(Stream stream, long offset, long length, bool useEtag)
        {
            // Copies the requested byte range into the caller's stream; the stream is not disposed
            // here.
            File.GetRange(stream, offset, length, useEtag);
        }
    }
}
