/*
 * Wraps one Google Drive File so the explorer can treat it as a blob item. Most properties read
 * straight through to File and its Properties, equality and hashing defer to File, and range reads
 * hand the stream to File.GetRange. GetParent and GetRelativePath let callers walk and name the
 * hierarchy. They build a FolderItem for a parent folder, or an AccountItem when there is none.
 * The wrapped File is the only state, and binary serialization stores it under the key "File".
 */
namespace TalraRo.CloudXplorer.GoogleDrive
{
    using System;
    using System.Runtime.Serialization;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

    [Serializable]
    public class FileItem : StorageItemBase, ICloudBlobItem, ISerializable, IEquatable<FileItem>, IGetRange
    {
        #region Properties

        public File File { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The null check keeps File non-null for items built here, which every pass-through member
        /// relies on.
        /// </summary>
        public FileItem (File file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            this.File = file;
        }

        /// <summary>
        /// Deserialization constructor; it reads the "File" entry that GetObjectData writes, so
        /// both must use the same key.
        /// </summary>
        protected FileItem(SerializationInfo info, StreamingContext context)
        {
            this.File = (File)info.GetValue("File", typeof(File));
        }

        #endregion

        #region ISerializable Implementation

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("File", this.File);
        }

        #endregion

        #region ICloudBlobItem Implementation

        public IStorageAccount StorageAccount
        {
            get
            {
                return File.Account;
            }
        }

        public long? Size
        {
            get
            {
                return File.Properties.Length;
            }
        }

        public string Name
        {
            get
            {
                return File.Name;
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
                return File.Properties.LastModifiedUtc;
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
                return false;
            }
        }

        /// <summary>
        /// Another FileItem compares by its File; anything else falls back to reference equality
        /// from object.
        /// </summary>
        public override bool Equals(object obj)
        {
            FileItem file = obj as FileItem;
            if (file != null)
            {
                return Equals(file);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes through File so that it agrees with Equals: items wrapping equal files hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return File.GetHashCode();
        }

        public bool Equals (FileItem other) 
        {
            return this.File.Equals(other.File);
        }

        public bool IsPlaceholder
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A file with no Parent sits at the account root, so its parent is an AccountItem; a new
        /// wrapper is built on each call.
        /// </summary>
        public virtual ICloudItem GetParent()
        {
            if (File.Parent != null)
            {
                return new FolderItem(File.Parent);
            }

            return new AccountItem(File.Account);
        }

        /// <summary>
        /// With no parent this returns Name, and under an account it returns File.Path. Under a
        /// folder it returns the part of Properties.Name after the folder's name, when that name is
        /// a strict prefix. For example, folder "docs/" and file "docs/a.txt" give "a.txt". A file
        /// outside the folder, one whose name equals the prefix, or any other parent type gives
        /// null.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null)
            {
                return this.Name;
            }

            AccountItem accountItem = parent as AccountItem;
            if (accountItem != null)
            {
                return File.Path;
            }

            FolderItem folderItem = parent as FolderItem;
            if (folderItem != null)
            {
                string prefix = folderItem.Folder.Properties.Name;
                if (File.Properties.Name.Length > prefix.Length && File.Properties.Name.StartsWith(prefix, StringComparison.CurrentCulture))
                {
                    return File.Properties.Name.Substring(prefix.Length);
                }

                return null;
            }

            return null;
        }

        #endregion ICloudBlobItem Implementation

        #region IGetRange Implementation

        /// <summary>
        /// A missing size reads as 0 here, while Size keeps it null.
        /// </summary>
        public long Length
        {
            get 
            { 
                return File.Properties.Length.GetValueOrDefault(); 
            }
        }

        public void GetRange(System.IO.Stream stream, long offset, long length, bool useEtag)
        {
            File.GetRange (stream, offset, length, useEtag);
        }

#endregion
    }
}
