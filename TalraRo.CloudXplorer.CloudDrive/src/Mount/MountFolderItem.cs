// The MountFolderItem of this plug-in, written after the OneDrive plug-in's class of that name.
using System;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

using TalraRo.CloudXplorer.CloudDrive.Helpers;

namespace TalraRo.CloudXplorer.CloudDrive.Mount
{
    /// <summary>
    /// Folder inside a mounted disk; all identity, naming and dates come from the MountInfo, and
    /// the mount point supplies the account and parent.
    /// </summary>
    [Serializable]
    public class MountFolderItem: StorageItemBase, ICloudFolderItem, IEquatable<MountFolderItem>, ISerializable, ICacheBehavior, IMountItem
    {
        public IMountPoint MountPoint { get; private set; }
        public MountInfo MountInfo { get; private set; }

        public MountFolderItem(IMountPoint mountPoint, MountInfo mountInfo)
        {
            // Both references are required because Equals, GetHashCode and every property
            // dereference them without further null checks.
            if(mountPoint == null) throw new ArgumentNullException("mountPoint");
            if(mountInfo == null) throw new ArgumentNullException("mountInfo");

            MountPoint = mountPoint;
            MountInfo = mountInfo;
        }

        protected MountFolderItem(SerializationInfo info, StreamingContext context)
        {
            // Only the two references are restored, so any lazily cached state inside MountInfo is
            // rebuilt after deserialization.
            MountPoint = (IMountPoint)info.GetValue("MountPoint", typeof(IMountPoint));
            MountInfo = (MountInfo)info.GetValue("MountInfo", typeof(MountInfo));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MountPoint", MountPoint);
            info.AddValue("MountInfo", MountInfo);
        }

        public IStorageAccount StorageAccount
        {
            get { return MountPoint.StorageAccount; }
        }

        public long? Size
        {
            get { return MountInfo.Size; }
        }

        public string Name
        {
            get { return MountInfo.Name; }
        }

        public string Type
        {
            get { return MountInfo.Type; }
        }
        
        public DateTime? LastModifiedUtc
        {
            get { return MountInfo.LastModifiedUtc; }
        }
        
        public string Prefix
        {
            get { return MountInfo.Prefix; }
        }

        public bool IsGhost
        {
            get { return false; }
        }

        public bool IsLink
        {
            get { return false; }
        }

        public bool Equals(MountFolderItem other)
        {
            // Two folder items are equal when they share the same mount point and the same mount
            // info, regardless of instance.
            return MountInfo.Equals(other.MountInfo) && MountPoint.Equals(other.MountPoint);
        }

        public override bool Equals(object obj)
        {
            // Optimization for a common successful case.
            if(obj is MountFolderItem)
            {
                return Equals((MountFolderItem)obj);
            }

            // Call base if not (to use Reference Equals).
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // XOR of both hashes keeps the hash consistent with Equals, which compares the same
            // two members.
            return MountPoint.GetHashCode() ^ MountInfo.GetHashCode();
        }

        // Folder items are very light so caching should not provide much benefit.
        public bool IsCacheable
        {
            get { return false; }
        }

        public ICloudItem GetParent()
        {
            // Parent resolution is delegated so the mount point can decide between a folder, a
            // volume or the disk itself.
            return MountPoint.GetParent(this);
        }

        public IMountPoint GetMountPoint()
        {
            return MountPoint;
        }

        public Task DownloadAsync(Stream stream)
        {
            // Folders have no content; Task.WhenAll with no tasks returns an already completed
            // task, so nothing is written to the stream.
            return Task.WhenAll();
        }
    }
}
