using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Mount;

namespace TalraRo.CloudXplorer.AzureFiles.Mount
{
    /// <summary>
    /// A folder inside a mounted archive; every property forwards to its MountInfo, and it is never
    /// cached.
    /// </summary>
    [Serializable]
    public class MountFolderItem : StorageItemBase, ICloudFolderItem,
        IEquatable<MountFolderItem>, ISerializable, ICacheBehavior, IMountItem
    {
        public MountFolderItem(IMountPoint mountPoint, MountInfo mountInfo)
        {
            if (mountPoint == null) throw new ArgumentNullException("mountPoint");
            if (mountInfo == null) throw new ArgumentNullException("mountInfo");

            this.MountPoint = mountPoint;
            this.MountInfo = mountInfo;
        }

        /// <summary>
        /// Restores the same two values that GetObjectData writes, under the same key names.
        /// </summary>
        protected MountFolderItem(SerializationInfo info, StreamingContext context)
        {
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
        public string Prefix { get { return MountInfo.Prefix; } }

        public bool IsGhost { get { return false; } }

        public bool IsLink { get { return false; } }

        /// <summary>
        /// Throws if other is null, because it dereferences other without a check.
        /// </summary>
        public bool Equals(MountFolderItem other)
        {
            return this.MountInfo.Equals(other.MountInfo) && this.MountPoint.Equals(other.MountPoint);
        }

        public override bool Equals(object obj)
        {
            if (obj is MountFolderItem)
            {
                return this.Equals((MountFolderItem)obj);
            }
            // Any other type falls back to reference equality from the base class.
            return base.Equals(obj);
        }

        /// <summary>
        /// Combines the same two values that Equals compares, so equal items always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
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

        /// <summary>
        /// A folder has no content, so the returned task completes immediately without writing to
        /// the stream.
        /// </summary>
        public Task DownloadAsync(Stream stream)
        {
            return Task.WhenAll();
        }
    }
}
