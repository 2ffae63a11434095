/*
 * Represents one file entry inside a mounted archive blob as a cloud item. Its name, size, type
 * and time come from its MountInfo, while the account, the parent and the content come from the
 * owning IMountPoint. The item itself holds only those two references. Custom serialization writes
 * and restores the same two values by name. Equality and hashing combine both references, so two
 * instances describe the same item when the entry info and the mount point are both equal.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.Mount
{
    [Serializable]
    public class MountBlobItem : StorageItemBase, ICloudBlobItem,
        IEquatable<MountBlobItem>, ISerializable, ICacheBehavior, IMountItem
    {
        public MountBlobItem(IMountPoint mountPoint, MountInfo mountInfo)
        {
            // Both arguments are required because every property and operation reads through them.
            if (mountPoint == null) throw new ArgumentNullException("mountPoint");
            if (mountInfo == null) throw new ArgumentNullException("mountInfo");

            this.MountPoint = mountPoint;
            this.MountInfo = mountInfo;
        }

        protected MountBlobItem(SerializationInfo info, StreamingContext context)
        {
            // The keys must match those written by GetObjectData.
            this.MountPoint = (IMountPoint)info.GetValue("MountPoint", typeof(IMountPoint));
            this.MountInfo = (MountInfo)info.GetValue("MountInfo", typeof(MountInfo));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MountPoint", this.MountPoint);
            info.AddValue("MountInfo", this.MountInfo);
        }

        public IMountPoint MountPoint
        {
            get;
            private set;
        }

        public MountInfo MountInfo
        {
            get;
            private set;
        }

        public IStorageAccount StorageAccount { get { return MountPoint.StorageAccount; } }
        public long? Size { get { return MountInfo.Size; } }
        public string Name { get { return MountInfo.Name; } }
        public string Type { get { return MountInfo.Type; } }
        public DateTime? LastModifiedUtc { get { return MountInfo.LastModifiedUtc; } }
        public bool IsGhost { get { return false; } }
        public bool IsLink { get { return false; } }
        public bool Equals(MountBlobItem other)
        {
            // Both parts must be equal. The entry info is compared first.
            return this.MountInfo.Equals(other.MountInfo) && this.MountPoint.Equals(other.MountPoint);
        }
        public override bool Equals(object obj)
        {
            if (obj is MountBlobItem)
            {
                return this.Equals((MountBlobItem)obj);
            }
            // Objects that are not MountBlobItem fall back to the base class's equality.
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // XOR of the two hashes keeps equal items hashing alike, because Equals requires both
            // parts to be equal.
            return this.MountPoint.GetHashCode() ^ this.MountInfo.GetHashCode();
        }
        public bool IsCacheable { get { return false; } }

        public ICloudItem GetParent()
        {
            return MountPoint.GetParent(this);
        }

        public IMountPoint GetMountPoint()
        {
            return this.MountPoint;
        }

        public Task DownloadAsync(Stream stream)
        {
            // The mount point resolves this item's entry and writes its content into stream.
            return MountPoint.DownloadAsync(this, stream);
        }

        public bool IsPlaceholder { get { return false; } }

        /// <summary>
        /// Gives this entry's path relative to a parent in the same archive. With the mount point
        /// as parent, it returns the full path inside the archive. With a folder whose path is a
        /// strict prefix, it returns the remaining suffix, so "docs/a.txt" under folder "docs/"
        /// gives "a.txt". Any other parent gives null. The StartsWith test is culture-sensitive.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            string mountPath = MountInfo.Path;
            if (parent is IMountPoint)
            {
                return mountPath;
            }
            else if (parent is MountFolderItem)
            {
                string root = ((MountFolderItem)parent).MountInfo.Path;
                if (mountPath.Length > root.Length && mountPath.StartsWith(root))
                {
                    return mountPath.Substring(root.Length);
                }
            }
            return null;
        }
    }
}
