/*
 * Holds the properties of one Azure blob or blob snapshot: its type, content headers, length,
 * snapshot time, lease state, server encryption and copy status. It can be serialized and rebuilt
 * through the standard ISerializable pattern, writing named values in GetObjectData and reading
 * them back in the protected constructor. Two instances count as equal when type, snapshot time
 * and name match, and a snapshot's display text is its snapshot name or timestamp instead of the
 * base name.
 */
using System;
using System.Text;
using System.Globalization;
using Microsoft.WindowsAzure.Storage.Blob;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    [Serializable]
    public class BlobProperties : BaseProperties, IEquatable<BlobProperties>
    {
        /// <summary>
        /// Folder.CreateAsync writes an empty block blob under this same name inside the folder
        /// prefix.
        /// </summary>
        internal const string PlaceHolderBlobName = "$$$.$$$";

        internal const string SnapshotsMetaSuffix = ".snapshots.$$$";

        public BlobProperties(string name)
            : base(name)
        { }

        /// <summary>
        /// Serialization constructor that reads back the values GetObjectData writes, under the
        /// same keys.
        /// </summary>
        protected BlobProperties(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            BlobType = (BlobType)info.GetValue("BlobType", typeof(BlobType));

            CacheControl = info.GetString("CacheControl");
            ContentEncoding = info.GetString("ContentEncoding");
            ContentLanguage = info.GetString("ContentLanguage");
            ContentMD5 = info.GetString("ContentMD5");
            ContentType = info.GetString("ContentType");
            ContentDisposition = info.GetString("ContentDisposition");
            Length = info.GetInt64("Length");
            // The stored value may be null, so it is read as an object and converted with "as"
            // instead of with a typed getter.
            Snapshot = info.GetValue("Snapshot", typeof(DateTime?)) as DateTime?;
            // The lease enums are written as ints in GetObjectData, so they are read with GetInt32
            // and cast back here.
            LeaseState = (LeaseState)info.GetInt32("LeaseState");
            LeaseStatus = (LeaseStatus)info.GetInt32("LeaseStatus");
            IsServerEncrypted = info.GetBoolean("IsServerEncrypted");
        }

        public BlobType BlobType { get; internal set; }

        public BlobType ServerBlobType { get; internal set; }

        public string CacheControl { get; set; }

        public string ContentEncoding { get; set; }

        public string ContentLanguage { get; set; }

        public string ContentMD5 { get; set; }

        public string ContentType { get; set; }

        public string ContentDisposition { get; set; }

        public long Length { get; internal set; }

        public DateTime? Snapshot { get; internal set; }

        public string SnapshotName { get; set; }

        public LeaseState LeaseState { get; internal set; }

        public LeaseStatus LeaseStatus { get; internal set; }

        public bool IsServerEncrypted { get; internal set; }

        public DateTime? CopyCompletedAt { get; internal set; }

        public CopyStatus CopyStatus { get; internal set; }

        public string CopyStatusDescription { get; internal set; }

        public string CopySource { get; internal set; }

        public long? CopyBytesSoFar { get; internal set; }

        public long? CopyBytesTotal { get; internal set; }

        public string CopyId { get; internal set; }

        /// <summary>
        /// A snapshot shows its SnapshotName when one is set; otherwise it shows its snapshot time,
        /// converted to local time, in the round-trip "o" format with the invariant culture. Other
        /// blobs show the text that BaseProperties gives.
        /// </summary>
        public override string ToString()
        {
            if (Snapshot != null)
            {
                if (String.IsNullOrEmpty(SnapshotName))
                {
                    return ((DateTime)Snapshot).ToLocalTime().ToString("o", CultureInfo.InvariantCulture);
                }
                else
                {
                    return SnapshotName;
                }
            }

            return base.ToString();
        }

        /// <summary>
        /// Writes the base values first and then this type's values; every key added here must
        /// match the key read in the serialization constructor.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("BlobType", BlobType);
            info.AddValue("CacheControl", CacheControl);
            info.AddValue("ContentEncoding", ContentEncoding);
            info.AddValue("ContentLanguage", ContentLanguage);
            info.AddValue("ContentMD5", ContentMD5);
            info.AddValue("ContentType", ContentType);
            info.AddValue("ContentDisposition", ContentDisposition);
            info.AddValue("Length", Length);
            info.AddValue("Snapshot", Snapshot);
            // Stored as ints, which the serialization constructor reads with GetInt32.
            info.AddValue("LeaseState", (int)LeaseState);
            info.AddValue("LeaseStatus", (int)LeaseStatus);
            info.AddValue("IsServerEncrypted", IsServerEncrypted);
        }

        public override bool Equals(object obj)
        {
            // Any BlobProperties goes to the typed Equals; other objects fall back to the base
            // comparison.
            if (obj is BlobProperties)
                return Equals((BlobProperties)obj);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashing only Name is consistent with Equals, because equal instances must also have
            // equal names.
            return Name.GetHashCode();
        }

        public bool Equals(BlobProperties other)
        {
            // Equality includes Snapshot, so a snapshot differs from its base blob and from other
            // snapshots of the same type and name.
            if (BlobType != other.BlobType)
                return false;

            if (Snapshot != other.Snapshot)
                return false;

            // Names are compared with the current culture's rules, not ordinally.
            if (!String.Equals(Name, other.Name, StringComparison.CurrentCulture))
                return false;

            return true;
        }
    }
}
