using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;
using TalraRo.CloudXplorer.OneDrive.Properties;
using Ionic.Zip;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// Represents a Drive FileSystem container.
    /// </summary>
    [Serializable]
    public class DriveItem : StorageItemBase, ICloudContainerItem, IEquatable<DriveItem>, ISerializable
    {
        /// <summary>
        /// Gets the drive.
        /// </summary>
        /// <value>An instance of a <see cref="Drive"/>.</value>
        public Drive Drive { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveItem"/> class.
        /// </summary>
        /// <param name="drive">The drive.</param>
        public DriveItem(Drive drive)
        {
            // A null drive is rejected here, so the members that read Drive need no check.
            if (drive == null) throw new ArgumentNullException("drive");

            Drive = drive;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveItem"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        protected DriveItem(SerializationInfo info, StreamingContext context)
        {
            // Must use the same "Drive" key that GetObjectData writes.
            Drive = (Drive)info.GetValue("Drive", typeof(Drive));
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Drive", Drive);
        }

        /// <summary>
        /// Gets the storage account associated with this item.
        /// </summary>
        /// <value></value>
        public IStorageAccount StorageAccount
        {
            // The account comes from the drive and is not stored separately, so the drive is the
            // only serialized state.
            get { return Drive.Account; }
        }

        /// <summary>
        /// Gets the item size.
        /// </summary>
        /// <value></value>
        public long? Size
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the item name.
        /// </summary>
        /// <value></value>
        public string Name
        {
            get { return Drive.Name; }
        }

        /// <summary>
        /// Gets the item type.
        /// </summary>
        /// <value></value>
        public string Type
        {
            get { return Resources.Drive; }
        }

        /// <summary>
        /// Gets the last modified date in UTC.
        /// </summary>
        /// <value></value>
        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a virtual item.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is ghost; otherwise, <c>false</c>.
        /// </value>
        public bool IsGhost
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a link.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is link; otherwise, <c>false</c>.
        /// </value>
        public bool IsLink
        {
            get { return false; }
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is DriveItem)
            {
                return Equals((DriveItem)obj);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes by drive to stay consistent with Equals.
            return Drive.GetHashCode();
        }

        /// <summary>
        /// Equals the specified item.
        /// </summary>
        /// <param name="other">The item.</param>
        /// <returns></returns>
        public bool Equals(DriveItem other)
        {
            // Throws if other is null.
            return Drive.Equals(other.Drive);
        }

        /// <summary>
        /// Gets the parent container.
        /// </summary>
        /// <returns>An instance of an <see cref="ICloudItem" />, otherwise null.</returns>
        public ICloudItem GetParent()
        {
            // A drive's parent is always a new AccountItem for its account; AccountItem equality
            // makes it match other items for the same account.
            return new AccountItem(StorageAccount);
        }
    }
}
