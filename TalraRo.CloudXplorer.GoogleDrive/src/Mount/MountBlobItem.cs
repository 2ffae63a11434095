using System;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Behaviors;

namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    /// <summary>
    /// A specialized <see cref="ICloudBlobItem"/> for mount points.
    /// </summary>
    [Serializable]
    public class MountBlobItem : StorageItemBase, ICloudBlobItem, IEquatable<MountBlobItem>, ISerializable, ICacheBehavior, IMountItem
    {
        /// <summary>
        /// Gets the mount point.
        /// </summary>
        public IMountPoint MountPoint { get; private set; }

        /// <summary>
        /// Gets the mount information.
        /// </summary>
        public MountInfo MountInfo { get; private set; } 

        /// <summary>
        /// Initializes an instance of the MountBlobItem class.
        /// </summary>
        /// <param name="mountPoint">the mount point.</param>
        /// <param name="mountInfo">the mount information.</param>
        public MountBlobItem(IMountPoint mountPoint, MountInfo mountInfo)
        {
            // Both values are required, because every member delegates to them.
            if (mountPoint == null)
                throw new ArgumentNullException("mountPoint");
            if (mountInfo == null)
                throw new ArgumentNullException("mountInfo");

            this.MountPoint = mountPoint;
            this.MountInfo = mountInfo;
        }

        // The special constructor is used to deserialize values.
        protected MountBlobItem(SerializationInfo info, StreamingContext context) 
        {
            // Keys must match the names written in GetObjectData.
            this.MountPoint = (IMountPoint)info.GetValue("MountPoint", typeof(IMountPoint));
            this.MountInfo = (MountInfo)info.GetValue("MountInfo", typeof(MountInfo));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MountPoint", this.MountPoint);
            info.AddValue("MountInfo", this.MountInfo);
        }

        /// <summary>
        /// Gets the <see cref="IStorageAccount"/>.
        /// </summary>
        public IStorageAccount StorageAccount
        {
            get
            {
                return MountPoint.StorageAccount;
            }
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        public long? Size
        {
            get
            {
                return MountInfo.Size;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return MountInfo.Name;
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public string Type
        {
            get
            {
                return MountInfo.Type;
            }
        }

        /// <summary>
        /// Gets the last modified time in UTC.
        /// </summary>
        public DateTime? LastModifiedUtc
        {
            get
            {
                return MountInfo.LastModifiedUtc;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the object is a ghost item.
        /// </summary>
        public bool IsGhost
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the object is a link.
        /// </summary>
        public bool IsLink
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the equality to another blob item.
        /// </summary>
        /// <param name="other">the other item.</param>
        /// <returns>true if equal; otherwise false.</returns>
        public bool Equals(MountBlobItem other)
        {
            // Compares both the entry and the mount point, so the same path in two different
            // archives is not equal.
            return this.MountInfo.Equals(other.MountInfo) && this.MountPoint.Equals(other.MountPoint);
        }

        /// <summary>
        /// Compares the equality to another item.
        /// </summary>
        /// <param name="obj">the other item.</param>
        /// <returns>true if equal; otherwise false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is MountBlobItem)
            {
                return Equals((MountBlobItem)obj);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Gets the hash code of the item.
        /// </summary>
        /// <returns>a unique hash code.</returns>
        public override int GetHashCode()
        {
            // Combines the same two values that Equals compares.
            return this.MountPoint.GetHashCode() ^ this.MountInfo.GetHashCode();
        }

        /// <summary>
        /// Gets a value that indicates whether the object implements caching behavior.
        /// </summary>
        public bool IsCacheable
        {
            get
            {
                // Not cached, so the contents are read from the archive on each download.
                return false;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the object is a placeholder.
        /// </summary>
        public bool IsPlaceholder
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <returns>an <see cref="ICloudItem"/>.</returns>
        public ICloudItem GetParent()
        {
            return MountPoint.GetParent(this);
        }

        /// <summary>
        /// Gets the <see cref="IMountPoint"/>.
        /// </summary>
        /// <returns>an <see cref="IMountPoint"/>.</returns>
        public IMountPoint GetMountPoint()
        {
            return MountPoint;
        }

        /// <summary>
        /// Downloads the content of this object and writes it to a stream.
        /// </summary>
        /// <param name="stream">A stream to write the content of this object to.</param>
        public Task DownloadAsync(Stream stream)
        {
            // Extraction is delegated to the owning mount point, which reads from the archive
            // file.
            return MountPoint.DownloadAsync(this, stream);
        }

        /// <summary>
        /// Gets the relative path to a parent.
        /// </summary>
        /// <param name="parent">a parent item.</param>
        /// <returns>the relative path to the specified parent, or null if the specified parent is not an ancestor.</returns>
        public string GetRelativePath(ICloudItem parent)
        {
            // Paths are full names inside the archive, so relative to the mount point itself the
            // whole path is returned.
            var path = this.MountInfo.Path;
            if (parent is IMountPoint)
            {
                return path;
            }
            else if (parent is MountFolderItem)
            {
                var parentPath = ((MountFolderItem)parent).MountInfo.Path;
                // For path "a/b/c.txt" and parent "a/", this returns "b/c.txt"; it returns null
                // when the parent is not a prefix of the path.
                if (path.Length > parentPath.Length && path.StartsWith(parentPath, StringComparison.CurrentCulture))
                {
                    var start = parentPath.Length;
                    if (start > 0 && parentPath[start - 1] != '/' && parentPath[start - 1] != '\\')
                    {
                        if (path[start] != '/' && path[start] != '\\')
                            return null;
                        start++;
                    }
                    return path.Substring(start);
                }
            }
            return null;
        }
    }
}
