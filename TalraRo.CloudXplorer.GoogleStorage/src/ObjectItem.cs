/*
 * Wraps a stored object for the explorer, exposing size, last-modified time and live state from
 * its properties. Ranged reads through IGetRange are passed on to the object. Parent navigation
 * matches FolderItem: the object's parent folder if it has one, otherwise its bucket.
 * GetRelativePath gives the object's key below a bucket or folder. Equality, hashing and
 * serialization all use the wrapped GsObject.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    [Serializable]
    public class ObjectItem : StorageItemBase, IGetRange, ICloudBlobItem, IEquatable<ObjectItem>, System.Runtime.Serialization.ISerializable
    {
        public GsObject Object { get; private set; }

        public ObjectItem(GsObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            Object = obj;
        }

        #region ICloudBlobItem

        public IStorageAccount StorageAccount
        {
            get
            {
                return Object.Bucket.Account;
            }
        }

        /// <summary>
        /// Null when the properties carry no length; IGetRange.Length turns that into 0.
        /// </summary>
        public long? Size
        {
            get
            {
                return Object.Properties.Length;
            }
        }

        public string Name
        {
            get
            {
                return Object.Name;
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
                return Object.Properties.LastModified;
            }
        }

        /// <summary>
        /// Only an explicit false marks a ghost. A null IsLive counts as not a ghost.
        /// </summary>
        public bool IsGhost
        {
            get
            {
                var isLive = Object.Properties.IsLive;
                return isLive.HasValue && !isLive.Value;
            }
        }

        public bool IsLink
        {
            get
            {
                return false;
            }
        }
        
        #region Equals and GetHashCode
        
        public override bool Equals(object obj)
        {
            if (obj is ObjectItem)
            {
                return Equals((ObjectItem)obj);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Object.GetHashCode();
        }

        #endregion

        #endregion

        public bool Equals(ObjectItem other)
        {
            return Object.Equals(other.Object);
        }

        public ICloudItem GetParent()
        {
            ICloudItem parent;
            if (Object.Parent != null)
            {
                parent = new FolderItem(Object.Parent);
            }
            else
            {
                parent = new BucketItem(Object.Bucket);
            }
            return parent;
        }

        public bool IsPlaceholder
        {
            get { return Object.IsPlaceholder; }
        }

        /// <summary>
        /// Returns the bare name with no parent, Object.Path with a bucket parent, and the key
        /// after the folder prefix with a folder parent. Otherwise it returns null.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null)
            {
                return Name;
            }

            if (parent is BucketItem)
            {
                return Object.Path;
            }

            if (parent is FolderItem)
            {
                string parentPrefix = ((FolderItem)parent).Folder.Prefix;

                // Unlike FolderItem, the >= check lets a key equal to the folder prefix yield an
                // empty path: key "a/" under folder "a/" gives "". Key "a/b.txt" under "a/" gives
                // "b.txt".
                if (Object.Properties.Name.Length >= parentPrefix.Length && Object.Properties.Name.StartsWith(parentPrefix, StringComparison.CurrentCulture))
                {
                    return Object.Properties.Name.Substring(parentPrefix.Length);
                }

                return null;
            }

            return null;
        }

        #region Helpers

        #region Constructors

        protected ObjectItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            this.Object = (GsObject)info.GetValue("Object", typeof(GsObject));
        }

        #endregion

        #region Serializable

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Object", Object);
        }

        #endregion

        #region IGetRange

        /// <summary>
        /// A missing length is reported as 0.
        /// </summary>
        long IGetRange.Length
        {
            get { return Object.Properties.Length.GetValueOrDefault(); }
        }

        /// <summary>
        /// Passes all arguments unchanged to the object's own GetRange.
        /// </summary>
        void IGetRange.GetRange(System.IO.Stream stream, long offset, long length, bool useEtag)
        {
            Object.GetRange(stream, offset, length, useEtag);
        }

        #endregion

        #endregion
    }
}
