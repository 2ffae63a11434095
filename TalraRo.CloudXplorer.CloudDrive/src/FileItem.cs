/*
 * Wraps a File as a blob item, reading name, size and modification time from the file and its
 * properties. Identity, hashing and serialization delegate to the wrapped File. Parents are
 * rebuilt on demand from File.Parent, or from the account when the file sits at the top level.
 * GetRelativePath works out the file's path under a given ancestor, and Length together with
 * GetRange expose the content for ranged reads.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.CloudDrive.Commands;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using File = TalraRo.CloudXplorer.CloudDrive.Infrastructure.File;

namespace TalraRo.CloudXplorer.CloudDrive
{
    [Serializable]
    public class FileItem : StorageItemBase, ICloudBlobItem, IEquatable<FileItem>, ISerializable, IGetRange
    {
        public File File { get; private set; }

        public FileItem(File file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            File = file;
        }

        protected FileItem(SerializationInfo info, StreamingContext context)
        {
            File = (File)info.GetValue("File", typeof(File));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("File", File);
        }

        public IStorageAccount StorageAccount
        {
            get { return File.Account; }
        }

        public long? Size
        {
            get { return File.Properties.Length; }
        }

        public string Name
        {
            get { return File.Name; }
        }

        public string Type
        {
            get { return null; }
        }

        public DateTime? LastModifiedUtc
        {
            get { return File.Properties.LastModifiedUtc; }
        }

        public bool IsGhost
        {
            get { return false; }
        }

        public bool IsLink
        {
            get { return false; }
        }

        public override bool Equals(object obj)
        {
            // Anything that is not a FileItem, null included, compares unequal through the
            // reference fallback.
            if (obj is FileItem) return Equals((FileItem) obj);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return File.GetHashCode();
        }

        public bool Equals(FileItem other)
        {
            return File.Equals(other.File);
        }

        public bool IsPlaceholder
        {
            get { return false; }
        }

        /// <summary>
        /// A null File.Parent means the file sits directly under the account, so the account node
        /// becomes the parent.
        /// </summary>
        public virtual ICloudItem GetParent()
        {
            ICloudItem cloudItem;

            if (File.Parent != null)
            {
                cloudItem = new FolderItem(File.Parent);
            }
            else
            {
                cloudItem = new AccountItem(File.Account);
            }

            return cloudItem;
        }

        /// <summary>
        /// The result depends on the kind of parent. Null gives the bare name, an account gives the
        /// full File.Path, and a folder gives the remainder after the folder's name. Any other
        /// parent kind, or a folder whose name is not a strict prefix of the file's, gives null.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null)
            {
                return Name;
            }

            if (parent is AccountItem)
            {
                return File.Path;
            }

            if (parent is FolderItem)
            {
                var parentPrefix = ((FolderItem) parent).Folder.Properties.Name;

                // Both the length check and the prefix check are needed. With folder name "docs/"
                // and file name "docs/a.txt" the result is "a.txt", while a file named exactly
                // "docs/", or one under "pics/", yields null. StartsWith uses the current
                // culture's comparison.
                if (File.Properties.Name.Length > parentPrefix.Length && File.Properties.Name.StartsWith(parentPrefix, StringComparison.CurrentCulture))
                {
                    return File.Properties.Name.Substring(parentPrefix.Length);
                }

                return null;
            }

            return null;
        }

        public long Length
        {
            // Unlike Size, which stays null when the length is unknown, this reports 0 in that
            // case.
            get { return File.Properties.Length.GetValueOrDefault(); }
        }

        public void GetRange(Stream stream, long offset, long length, bool useEtag)
        {
            // Reads the requested byte range of the file into the caller's stream, passing offset,
            // length and useEtag through unchanged.
            File.GetRange(stream, offset, length, useEtag);
        }
    }
}
