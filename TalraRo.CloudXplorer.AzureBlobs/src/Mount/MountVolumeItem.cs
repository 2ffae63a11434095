/*
 * A container item that stands for a mounted volume. It pairs a mount point with the mount info
 * for the volume's root and an optional volume label. Identity, parent lookup and storage account
 * all come from the mount point and info. Size, time and download carry no data, and the item is
 * not cached.
 */
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.AzureBlobs.Mount
{
	[Serializable()]
    public class MountVolumeItem : StorageItemBase, ICloudContainerItem, IEquatable<MountVolumeItem>, ISerializable, ICacheBehavior, IMountItem
	{
		public IMountPoint MountPoint { get; private set; }
        public MountInfo MountInfo { get; private set; }
		public string VolumeLabel {get;private set;}

		public MountVolumeItem(IMountPoint mountPoint, MountInfo mountInfo, string volumeLabel)
		{
			if (mountPoint == null)
			{
				throw new ArgumentNullException("mountPoint");
			}
            
			if (mountInfo == null)
			{
				throw new ArgumentNullException("mountInfo");
			}

			this.MountPoint = mountPoint;
			this.MountInfo = mountInfo;
			this.VolumeLabel = volumeLabel;
		}

		protected MountVolumeItem(SerializationInfo info, StreamingContext context)
		{
            this.MountPoint = (IMountPoint)info.GetValue("MountPoint", typeof(IMountPoint));
            this.MountInfo = (MountInfo)info.GetValue("MountInfo", typeof(MountInfo));
			this.VolumeLabel = info.GetString("VolumeLabel");
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
            info.AddValue("MountPoint", this.MountPoint);
            info.AddValue("MountInfo", this.MountInfo);
			info.AddValue("VolumeLabel", this.VolumeLabel);
		}

		public IStorageAccount StorageAccount
		{
			get { return this.MountPoint.StorageAccount; }
		}

		public long? Size
		{
			get { return null; }
		}

		/// <summary>
		/// An empty or null label falls back to the mount info's name.
		/// </summary>
		public string Name
		{
			get
            {
                if (!string.IsNullOrEmpty(this.VolumeLabel))
                {
                    return this.VolumeLabel;
                }
                else
                {
                    return this.MountInfo.Name;
                }
            }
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
		/// Both the mount info and the mount point must match. The label is not compared, matching
		/// GetHashCode.
		/// </summary>
		public bool Equals(MountVolumeItem other)
		{
			return this.MountInfo.Equals(other.MountInfo) && this.MountPoint.Equals(other.MountPoint);
		}

		public override bool Equals(object obj)
		{
			if (obj is MountVolumeItem)
				return this.Equals((MountVolumeItem)obj);
			else
				return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return this.MountPoint.GetHashCode() ^ this.MountInfo.GetHashCode();
		}

        public bool IsCacheable
        {
            get { return false; }
        }

        /// <summary>
        /// Delegates to the mount point, which decides the parent from this item's mount info.
        /// </summary>
        public ICloudItem GetParent()
        {
            return this.MountPoint.GetParent(this);
        }

        public IMountPoint GetMountPoint()
        {
            return this.MountPoint;
        }

        /// <summary>
        /// A volume has no content of its own. It returns an already completed task and writes
        /// nothing to the stream.
        /// </summary>
        public Task DownloadAsync(Stream stream)
        {
            return Task.WhenAll();
        }
	}
}
