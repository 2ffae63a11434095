/*
 * Wraps a File as a downloadable item. Its size, name and last-modified time come from
 * File.Properties or File.Name, and its account comes from the file's share. Byte ranges are read
 * through IGetRange, which forwards to File.GetRange. Equality and hashing go through the wrapped
 * File, and serialization stores only that File under "File". GetParent builds a new FolderItem or
 * ShareItem on each call, so equality rather than reference identity must be used to match it with
 * existing items.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureFiles.Commands;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;

namespace TalraRo.CloudXplorer.AzureFiles
{
    [Serializable]
    public class FileItem : StorageItemBase, ICloudBlobItem, IGetRange, IEquatable<FileItem>, ISerializable
    {
        public File File { get; private set; }

        /// <summary>
        /// Null is rejected so the property getters can dereference File directly.
        /// </summary>
        public FileItem(File file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            this.File = file;
        }

        /// <summary>
        /// Reads the same "File" key that GetObjectData writes.
        /// </summary>
        protected FileItem(SerializationInfo info, StreamingContext context)
        {
            this.File = (File)info.GetValue("File", typeof(File));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("File", this.File);
        }

        #region Properties

        public IStorageAccount StorageAccount
        {
            get { return this.File.Share.Account; }
        }

        public long? Size
        {
            get { return this.File.Properties.Length; }
        }

        public string Name
        {
            get { return this.File.Name; }
        }

        public string Type
        {
            get { return null; }
        }

        public DateTime? LastModifiedUtc
        {
            get { return this.File.Properties.LastModifiedUtc; }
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

        #region IEquatable<FileItem>

        public override bool Equals(object obj)
        {
            if (obj is FileItem)
            {
                return Equals((FileItem)obj);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.File.GetHashCode();
        }

        /// <summary>
        /// Compares the wrapped files; GetHashCode hashes the same object, so the two stay
        /// consistent.
        /// </summary>
        public bool Equals(FileItem other)
        {
            return this.File.Equals(other.File);
        }

        #endregion

        #region ICloudBlobItem

        public bool IsPlaceholder
        {
            get { return false; }
        }

        #endregion

        #region ICloudItem Members

        /// <summary>
        /// A file with a parent folder reports that folder; a file at the share root reports the
        /// share.
        /// </summary>
        public virtual ICloudItem GetParent()
        {
            if (this.File.Parent != null)
            {
                return new FolderItem(this.File.Parent);
            }

            return new ShareItem(this.File.Share);
        }

        #endregion

        #region IGetRange

        /// <summary>
        /// A null parent gives the bare name, and a share parent gives File.Path. A folder parent
        /// strips the folder's name as a prefix, using a culture-sensitive match: parent "docs/"
        /// and file "docs/a.txt" give "a.txt". A file whose name does not start with the parent's,
        /// or that equals it, gives null, as does any other parent type.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null)
            {
                return this.Name;
            }

            if (parent is ShareItem)
            {
                return this.File.Path;

            }
            else if (parent is FolderItem)
            {
                string parentPath = ((FolderItem)parent).Folder.Properties.Name;
                if (this.File.Properties.Name.Length > parentPath.Length && this.File.Properties.Name.StartsWith(parentPath, StringComparison.CurrentCulture))
                {
                    return this.File.Properties.Name.Substring(parentPath.Length);
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Explicit interface members are reachable only through an IGetRange reference; this one
        /// exposes the non-nullable length used for range reads.
        /// </summary>
        long IGetRange.Length
        {
            get { return this.File.Properties.Length; }
        }

        /// <summary>
        /// Writes the requested range into the caller's stream; useEtag is passed through
        /// unchanged.
        /// </summary>
        void IGetRange.GetRange(System.IO.Stream stream, long offset, long length, bool useEtag)
        {
            this.File.GetRange(stream, offset, length, useEtag);
        }

        #endregion
    }
}
