using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.Mount
{
    /// <summary>
    /// An entry inside a mounted archive; its values come from its MountInfo.
    /// </summary>
    [Serializable]
    public abstract class MountItem : StorageItemBase, ISerializable, ICacheBehavior, IMountItem
    {
        protected MountItem(IMountPoint mountPoint, MountInfo mountInfo)
        {
            if (mountPoint == null) throw new ArgumentNullException("mountPoint");
            if (mountInfo == null) throw new ArgumentNullException("mountInfo");

            this.MountPoint = mountPoint;
            this.MountInfo = mountInfo;
        }

        protected MountItem(SerializationInfo info, StreamingContext context)
        {
            this.MountPoint = (IMountPoint)info.GetValue("MountPoint", typeof(IMountPoint));
            this.MountInfo = (MountInfo)info.GetValue("MountInfo", typeof(MountInfo));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MountPoint", this.MountPoint);
            info.AddValue("MountInfo", this.MountInfo);
        }

        public IMountPoint MountPoint { get; private set; }

        public MountInfo MountInfo { get; private set; }

        public IStorageAccount StorageAccount { get { return MountPoint.StorageAccount; } }

        public long? Size { get { return MountInfo.Size; } }

        public string Name { get { return MountInfo.Name; } }

        public string Type { get { return MountInfo.Type; } }

        public DateTime? LastModifiedUtc { get { return MountInfo.LastModifiedUtc; } }

        public bool IsGhost { get { return false; } }

        public bool IsLink { get { return false; } }

        public bool IsCacheable { get { return false; } }

        public override bool Equals(object obj)
        {
            var other = obj as MountItem;
            return other != null && other.GetType() == GetType() && MountInfo.Equals(other.MountInfo) && MountPoint.Equals(other.MountPoint);
        }

        public override int GetHashCode()
        {
            return MountPoint.GetHashCode() ^ MountInfo.GetHashCode();
        }

        public ICloudItem GetParent()
        {
            return MountPoint.GetParent(this);
        }

        public IMountPoint GetMountPoint()
        {
            return MountPoint;
        }

        public abstract Task DownloadAsync(Stream stream);
    }

    /// <summary>
    /// A file inside a mounted archive; the mount point extracts it.
    /// </summary>
    [Serializable]
    public class MountBlobItem : MountItem, ICloudBlobItem
    {
        public MountBlobItem(IMountPoint mountPoint, MountInfo mountInfo) : base(mountPoint, mountInfo) { }

        protected MountBlobItem(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public bool IsPlaceholder { get { return false; } }

        public override Task DownloadAsync(Stream stream)
        {
            return MountPoint.DownloadAsync(this, stream);
        }

        /// <summary>
        /// The path below the mount point or below an enclosing folder; null under any other parent.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent is IMountPoint)
            {
                return MountInfo.Path;
            }
            var folder = parent as MountFolderItem;
            if (folder != null && MountInfo.Path.Length > folder.MountInfo.Path.Length && MountInfo.Path.StartsWith(folder.MountInfo.Path, StringComparison.CurrentCulture))
            {
                return MountInfo.Path.Substring(folder.MountInfo.Path.Length);
            }
            return null;
        }
    }

    /// <summary>
    /// A folder inside a mounted archive.
    /// </summary>
    [Serializable]
    public class MountFolderItem : MountItem, ICloudFolderItem
    {
        public MountFolderItem(IMountPoint mountPoint, MountInfo mountInfo) : base(mountPoint, mountInfo) { }

        protected MountFolderItem(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public string Prefix { get { return MountInfo.Prefix; } }

        /// <summary>
        /// A folder has no content.
        /// </summary>
        public override Task DownloadAsync(Stream stream)
        {
            return Task.WhenAll();
        }
    }
}
