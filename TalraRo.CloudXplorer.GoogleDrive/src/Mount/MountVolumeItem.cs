/*
 * Represents one volume, a file system found inside a mounted file, as a cloud container item at
 * the top of that mount. Its display name is the label it was built with, falling back to the
 * mount info's name, while size and timestamp are always null. The parent is looked up through the
 * mount point, and equality and hashing use only the mount info and mount point, the same pair the
 * folder items use. Serialization stores the label as well, so a restored item shows the same
 * name.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Helpers;

namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    [Serializable]
    public class MountVolumeItem : StorageItemBase, ICloudContainerItem, IEquatable<MountVolumeItem>, ISerializable, ICacheBehavior, IMountItem
    {
        public IMountPoint MountPoint { get; private set; }
        public MountInfo MountInfo { get; private set; }
        public string VolumeLabel { get; private set; }

        /// <summary>
        /// volumeLabel may be null or empty; Name then falls back to MountInfo.Name.
        /// </summary>
        public MountVolumeItem(IMountPoint mountPoint, MountInfo mountInfo, string volumeLabel)
        {
            if(mountPoint == null) throw new ArgumentNullException("mountPoint");
            if(mountInfo == null) throw new ArgumentNullException("mountInfo");

            MountPoint = mountPoint;
            MountInfo = mountInfo;
            VolumeLabel = volumeLabel;
        }

        protected MountVolumeItem(SerializationInfo info, StreamingContext context)
        {
            MountPoint = (IMountPoint)info.GetValue("MountPoint", typeof(IMountPoint));
            MountInfo = (MountInfo)info.GetValue("MountInfo", typeof(MountInfo));
            // The label is read as a string and may come back null if it was stored as null.
            VolumeLabel = info.GetString("VolumeLabel");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MountPoint", MountPoint);
            info.AddValue("MountInfo", MountInfo);
            info.AddValue("VolumeLabel", VolumeLabel);
        }

        public IStorageAccount StorageAccount
        {
            get { return MountPoint.StorageAccount; }
        }

        /// <summary>
        /// A volume reports no size of its own.
        /// </summary>
        public long? Size
        {
            get { return null; }
        }

        /// <summary>
        /// For example, a label "DATA" gives "DATA"; an empty label gives MountInfo.Name, which for
        /// a VHD volume root is the empty string.
        /// </summary>
        public string Name
        {
            get { return !string.IsNullOrEmpty(VolumeLabel) ? VolumeLabel : MountInfo.Name; }
        }

        public string Type
        {
            get { return MountInfo.Type; }
        }

        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        public bool IsGhost
        {
            get { return false; }
        }

        public bool IsLink
        {
            get { return false; }
        }

        /// <summary>
        /// VolumeLabel is not compared, so two items for the same volume with different labels are
        /// equal.
        /// </summary>
        public bool Equals(MountVolumeItem other)
        {
            return MountInfo.Equals(other.MountInfo) && MountPoint.Equals(other.MountPoint);
        }

        public override bool Equals(object obj)
        {
            // Optimization for a common successful case.
            if(obj is MountVolumeItem)
            {
                return Equals((MountVolumeItem)obj);
            }

            // Call base if not (to use Reference Equals).
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return MountPoint.GetHashCode() ^ MountInfo.GetHashCode();
        }

        // Volume items are very light so caching should not provide much benefit.
        public bool IsCacheable
        {
            get { return false; }
        }

        /// <summary>
        /// For a VHD mount the parent of a volume is always the mount point itself.
        /// </summary>
        public ICloudItem GetParent()
        {
            return MountPoint.GetParent(this);
        }

        public IMountPoint GetMountPoint()
        {
            return MountPoint;
        }

        /// <summary>
        /// Volumes have no content of their own, so this completes at once without writing.
        /// </summary>
        public Task DownloadAsync(Stream stream)
        {
            return Task.WhenAll();
        }
    }
}
