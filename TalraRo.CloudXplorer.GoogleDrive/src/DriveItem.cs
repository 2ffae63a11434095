/*
 * Wraps a Drive as a container item whose account and name both come from the Drive. Its type is a
 * resource string, and its size and modified date are always null. Serialization stores the Drive
 * under the key "Drive", and equality and hashing delegate to it.
 */
using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive
{
    [Serializable]
    public class DriveItem : StorageItemBase, ICloudContainerItem, IEquatable<DriveItem>, ISerializable
    {
        public Drive Drive { get; private set; }

        /// <summary>
        /// A null drive is rejected because StorageAccount, Name, Equals and GetHashCode all read
        /// through Drive.
        /// </summary>
        public DriveItem(Drive drive)
        {
            if (drive == null)
            {
                throw new ArgumentNullException("drive");
            }

            Drive = drive;
        }

        /// <summary>
        /// Must use the same "Drive" key that GetObjectData writes.
        /// </summary>
        protected DriveItem(SerializationInfo info, StreamingContext context)
        {
            Drive = (Drive)info.GetValue("Drive", typeof(Drive));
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
            if (obj is DriveItem)
            {
                return Equals((DriveItem)obj);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Drive.GetHashCode();
        }

        public bool Equals(DriveItem other)
        {
            // Equality depends entirely on Drive.Equals, and GetHashCode uses the same Drive so
            // that the two stay consistent.
            return Drive.Equals(other.Drive);
        }

        public ICloudItem GetParent()
        {
            // Builds a new AccountItem on each call, and because AccountItem compares by account,
            // each result still equals any other item for the same account.
            return new AccountItem(StorageAccount);
        }
    }
}
