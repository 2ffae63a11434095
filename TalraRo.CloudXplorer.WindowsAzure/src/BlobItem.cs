/*
 * Wraps a single Blob so it can be shown and handled as a generic cloud item, answering account,
 * size, name and timestamp by reading through to that blob. Serialization stores only the Blob,
 * and equality and hashing both defer to the Blob, so two wrappers over equal blobs count as the
 * same item.
 */
using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    [Serializable]
    public class BlobItem : ItemBase, ICloudBlobItem, ICloudItem, IEquatable<BlobItem>, ISerializable
    {
        public Blob Blob { get; private set; }

        public BlobItem(Blob blob)
        {
            if (blob == null)
                throw new ArgumentNullException("blob");
            Blob = blob;
        }

        /// <summary>
        /// Reads back the single "Blob" entry that GetObjectData writes, so the key names must
        /// match. Tag is not serialized and comes back null.
        /// </summary>
        protected BlobItem(SerializationInfo info, StreamingContext context)
        {
            Blob = (Blob)info.GetValue("Blob", typeof(Blob));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Blob", Blob);
        }

        #region Implementation of ICloudBlobItem

        public IStorageAccount StorageAccount
        {
            get { return Blob.Container.Account; }
        }

        public long? Size
        {
            get { return Blob.Properties.Length; }
        }

        public string Name
        {
            get { return Blob.Name; }
        }

        public string Type
        {
            // Blob items report no type here; callers get null for every blob.
            get { return null; }
        }

        public DateTime? LastModifiedUtc
        {
            get { return Blob.Properties.LastModifiedUtc.ToLocalTime(); }
        }

        public object Tag { get; set; }

        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            if (obj is BlobItem)
                return Equals((BlobItem)obj);
            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the wrapped Blob so that items equal under Equals(BlobItem) land in the same hash
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return Blob.GetHashCode();
        }

        #endregion

        #region Implementation of IEquatable<BlobItem>

        public bool Equals(BlobItem other)
        {
            return Blob.Equals(other.Blob);
        }

        #endregion
    }
}
