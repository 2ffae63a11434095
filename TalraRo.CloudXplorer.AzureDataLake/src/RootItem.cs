using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// Represents a datalake 'store' near the filesystem hierarchy. The name comes from the datalake 'filesystem' concept.
    /// </summary>
    /// <seealso cref="TalraRo.CloudXplorer.Azure.DataLake.StorageItemBase" />
    /// <seealso cref="TalraRo.CloudXplorer.Common.Storage.ICloudContainerItem" />
    /// <seealso cref="System.IEquatable{RootItem}" />
    /// <seealso cref="ISerializable" />
    [Serializable]
    public class RootItem : StorageItemBase, ICloudContainerItem, IEquatable<RootItem>, ISerializable
    {
        /// <summary>
        /// Gets the drive.
        /// </summary>
        /// <value>
        /// The drive.
        /// </value>
        public Root Root { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RootItem" /> class.
        /// </summary>
        /// <param name="drive">The drive.</param>
        /// <exception cref="System.ArgumentNullException">drive</exception>
        public RootItem(Root drive)
        {
            // The root supplies the account, name, hash and equality, so it must be set.
            if (drive == null)
            {
                throw new ArgumentNullException("drive");
            }

            this.Root = drive;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RootItem" /> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        protected RootItem(SerializationInfo info, StreamingContext context)
        {
            // Must match the "Root" key written in GetObjectData.
            this.Root = (Root)info.GetValue("Root", typeof(Root));
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Root", this.Root);
        }

        /// <summary>
        /// Gets the storage account.
        /// </summary>
        /// <value>
        /// The storage account.
        /// </value>
        public IStorageAccount StorageAccount
        {
            // The account is taken from the root, not stored on the item.
            get { return this.Root.Account; }
        }

        /// <summary>
        /// Gets the size (if the item is a file)
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public long? Size
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return this.Root.Name; }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type
        {
            // Every root item shows the same resource text as its type.
            get { return Resources.Root; }
        }

        /// <summary>
        /// Gets the last modified date.
        /// </summary>
        /// <value>
        /// The last modified date.
        /// </value>
        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ghost, for example if the policy being delete protected 
        /// then the file will be marked as a ghost in the list view to indicate that it's marked for deletion.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ghost; otherwise, <c>false</c>.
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
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is RootItem)
            {
                return this.Equals((RootItem)obj);
            }

            // Non-RootItem objects fall back to reference equality.
            return base.Equals(obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Hash and equality both come from Root, so they stay consistent with each other.
            return this.Root.GetHashCode();
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(RootItem other)
        {
            // Throws if other is null, because other.Root is read without a check.
            return this.Root.Equals(other.Root);
        }

        /// <summary>
        /// Gets the parent, null will be returned if this is the top-most item.
        /// </summary>
        /// <returns></returns>
        public ICloudItem GetParent()
        {
            // A root's parent is always a new AccountItem for the same account; it equals other
            // items of that account through account equality.
            return new AccountItem(this.StorageAccount);
        }
    }
}
