/*
 * Wraps an S3Object as a blob node in the explorer tree, reading size, name and modification time
 * from the object's properties and the account from its bucket. Identity follows the wrapped
 * object. GetRelativePath maps the object key to a path below a bucket or folder, and GetParent
 * wraps the enclosing folder or, failing that, the bucket. The explicit IGetRange members pass
 * ranged reads straight to the object.
 */
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.IO;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Serializable]
    public class ObjectItem : StorageItemBase, IGetRange, ICloudBlobItem, ICloudItem, IEquatable<ObjectItem>, ISerializable
    {
        public S3Object Object { get; private set; }

        public ObjectItem(S3Object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            this.Object = obj;
        }

        /// <summary>
        /// Uses the same key as GetObjectData, and the public constructor's null check is not
        /// applied here.
        /// </summary>
        protected ObjectItem(SerializationInfo info, StreamingContext context)
        {
            this.Object = (S3Object)info.GetValue("Object", typeof(S3Object));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Object", this.Object);
        }

        public IStorageAccount StorageAccount
        {
            get { return this.Object.Bucket.Account; }
        }

        public long? Size
        {
            get { return this.Object.Properties.Length; }
        }

        public string Name
        {
            get { return this.Object.Name; }
        }

        public string Type
        {
            get
            { return null; }
        }

        public DateTime? LastModifiedUtc
        { get { return this.Object.Properties.LastModified; } }

        /// <summary>
        /// Only an explicit false in IsLive marks a ghost, so a missing value counts as live.
        /// </summary>
        public bool IsGhost
        {
            get
            {
                return (this.Object.Properties.IsLive != null && !this.Object.Properties.IsLive.Value);
            }
        }

        public bool IsLink
        {
            get
            { return false; }
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectItem ? this.Equals((ObjectItem)obj) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.Object.GetHashCode();
        }

        public bool Equals(ObjectItem other)
        {
            return this.Object.Equals(other.Object);
        }

        public ICloudItem GetParent()
        {
            return this.Object.Parent != null ? (ICloudItem)new FolderItem(this.Object.Parent) :
                new BucketItem(this.Object.Bucket);
        }

        public bool IsPlaceholder
        {
            get { return Object.IsPlaceholder; }
        }

        /// <summary>
        /// With no parent the plain name is returned, and a bucket parent gets the object's Path.
        /// For a folder parent the prefix is cut from the key: prefix "photos/" and key
        /// "photos/a.jpg" give "a.jpg". Unlike the folder version, the length test allows equality,
        /// so a key equal to the prefix gives an empty string. Other parent types, or keys outside
        /// the prefix, give null.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null)
            {
                return this.Name;
            }
            else if (parent is BucketItem)
            {
                return Object.Path;
            }
            else if (parent is FolderItem)
            {
                string folderPrefix = ((FolderItem)parent).Folder.Prefix;

                if (Object.Properties.Name.Length >= folderPrefix.Length
                    && Object.Properties.Name.StartsWith(folderPrefix, StringComparison.CurrentCulture))
                {
                    return Object.Properties.Name.Substring(folderPrefix.Length);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        #region IGetRange Members

        /// <summary>
        /// An unknown length is reported to range readers as zero.
        /// </summary>
        long IGetRange.Length
        {
            get
            {
                return this.Object.Properties.Length.GetValueOrDefault();
            }
        }

        void IGetRange.GetRange(Stream stream, long offset, long length, bool useEtag)
        {
            this.Object.GetRange(stream, offset, length, useEtag);
        }

        #endregion
    }
}
