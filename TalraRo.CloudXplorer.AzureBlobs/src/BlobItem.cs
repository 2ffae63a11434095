/*
 * Wraps a Blob as a browsable cloud item, reading its name, size and last-modified time from the
 * blob and its properties. It reports no type and is never a ghost or a link. Equality and hashing
 * go to the wrapped blob, so two wrappers over equal blobs compare equal. Serialization stores
 * only the blob under the "Blob" key, which the protected constructor reads back. Parent lookup,
 * relative paths and range reads are all answered from the blob's folder, container and
 * properties.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Serializable]
    public class BlobItem : StorageItemBase, IGetRange, ICloudBlobItem, ICloudItem, IEquatable<BlobItem>, ISerializable
    {
        public Blob Blob { get; private set; }

        public BlobItem(Blob blob)
        {
            if (blob == null) throw new ArgumentNullException("blob");

            Blob = blob;
        }

        protected BlobItem(SerializationInfo info, StreamingContext context)
        {
            Blob = (Blob)info.GetValue("Blob", typeof(Blob));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Blob", Blob);
        }

        #region Implementation of ICloudItem

        public IStorageAccount StorageAccount
        {
            get { return Blob.Container.Account; }
        }

        public long? Size
        {
            get { return Blob.Properties.Length; }
        }

        public string Name
        {
            get { return Blob.Name; }
        }

        public string Type
        {
            get { return null; }
        }

        public DateTime? LastModifiedUtc
        {
            get { return Blob.Properties.LastModifiedUtc; }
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

        #region Equality members

        public override bool Equals(object obj)
        {
            // Objects that are not BlobItem instances fall back to the base comparison, not to
            // blob equality.
            if (!(obj is BlobItem)) return base.Equals(obj);

            return Equals((BlobItem)obj);
        }

        public override int GetHashCode()
        {
            return Blob.GetHashCode();
        }

        public bool Equals(BlobItem other)
        {
            return Blob.Equals(other.Blob);
        }

        #endregion

        public bool IsPlaceholder
        {
            get { return Blob.IsPlaceholder; }
        }

        #region ICloudItem Members

        /// <summary>
        /// A blob with a parent folder gets a new FolderItem over that folder; otherwise its
        /// container is the parent.
        /// </summary>
        public virtual ICloudItem GetParent()
        {
            if (Blob.Parent != null)
            {
                return new FolderItem(Blob.Parent);
            }

            return new ContainerItem(Blob.Container);
        }

        /// <summary>
        /// A null parent gives the bare name and a container gives the blob's full path. For a
        /// folder the folder prefix is stripped: prefix "a/b/" and blob name "a/b/c.txt" give
        /// "c.txt".
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null) return Name;
            if (parent is ContainerItem) return Blob.Path;
            if (parent is FolderItem)
            {
                string path = ((FolderItem)parent).Folder.Prefix;

                // The name must be strictly longer than the prefix, so a blob named exactly "a/b/"
                // yields null rather than an empty string. The prefix match is culture-sensitive.
                if ((Blob.Properties.Name.Length > path.Length) &&
                    Blob.Properties.Name.StartsWith(path, StringComparison.CurrentCulture))
                {
                    return Blob.Properties.Name.Substring(path.Length);
                }
                // A blob outside the given folder has no relative path under it.
                return null;
            }
            return null;
        }

        #endregion

        #region Implementation of IGetRange

        long IGetRange.Length
        {
            get { return Blob.Properties.Length; }
        }

        /// <summary>
        /// Forwards the stream, offset, length and etag flag to the blob unchanged.
        /// </summary>
        void IGetRange.GetRange(Stream stream, long offset, long length, bool useEtag)
        {
            Blob.GetRange(stream, offset, length, useEtag);
        }

        #endregion
    }
}
