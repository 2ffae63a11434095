/*
 * Wraps a Drive as a container item under its storage account. The name comes from the drive, Type
 * is the localized drive label, and size and modification time are always null. Equality, hashing
 * and serialization all go through the wrapped Drive. The parent is a freshly built AccountItem
 * for the drive's account.
 */
using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using TalraRo.CloudXplorer.CloudDrive.Properties;

namespace TalraRo.CloudXplorer.CloudDrive
{
    [Serializable]
    public class DriveItem : StorageItemBase, ICloudContainerItem, IEquatable<DriveItem>, ISerializable
    {
        public Drive Drive { get; private set; }

        public DriveItem(Drive drive)
        {
            if (drive == null)
            {
                throw new ArgumentNullException("drive");
            }

            Drive = drive;
        }

        protected DriveItem(SerializationInfo info, StreamingContext context)
        {
            Drive = (Drive) info.GetValue("Drive", typeof(Drive));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Drive", Drive);
        }

        public IStorageAccount StorageAccount
        {
            get { return Drive.Account; }
        }

        public long? Size
        {
            get { return null; }
        }

        public string Name
        {
            get { return Drive.Name; }
        }

        public string Type
        {
            get { return Resources.Drive; }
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

        public override bool Equals(object obj)
        {
            // Objects that are not a DriveItem, null included, end in the reference comparison and
            // compare unequal.
            if (obj is DriveItem) return Equals((DriveItem) obj);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Drive.GetHashCode();
        }

        public bool Equals(DriveItem other)
        {
            return Drive.Equals(other.Drive);
        }

        /// <summary>
        /// A new wrapper is built on each call. It still equals any other AccountItem for the same
        /// account, because AccountItem compares by account.
        /// </summary>
        public ICloudItem GetParent()
        {
            return new AccountItem(StorageAccount);
        }
    }
}
