/*
 * Carries a blob's name (held by the base class), type, content headers, length, snapshot time,
 * lease and copy state, and metadata, and supports binary serialization through a key-based
 * constructor paired with GetObjectData. Only the type, content headers, length and snapshot are
 * written and read back, so lease, copy and metadata values come back at their defaults after
 * deserialization.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Serialization;


namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    [Serializable]
    public class BlobProperties : BaseProperties
    {
        internal const string PlaceHolderBlobName = "$$$.$$$";

        public BlobProperties(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Reads the same keys that GetObjectData writes; renaming a key in one place but not the
        /// other makes the getters throw SerializationException when the key is absent.
        /// </summary>
        protected BlobProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.BlobType = (BlobType)info.GetValue("BlobType", typeof(BlobType));
            this.CacheControl = info.GetString("CacheControl");
            this.ContentEncoding = info.GetString("ContentEncoding");
            this.ContentLanguage = info.GetString("ContentLanguage");
            this.ContentMD5 = info.GetString("ContentMD5");
            this.ContentType = info.GetString("ContentType");
            this.Length = info.GetInt64("Length");
            // Snapshot is stored as a nullable DateTime, so a blob without a snapshot round-trips
            // as null.
            this.Snapshot = (DateTime?)info.GetValue("Snapshot", typeof(DateTime?));
        }

        public BlobType BlobType
        {
            get;
            internal set;
        }

        public string CacheControl { get; set; }

        public string ContentEncoding { get; set; }

        public string ContentLanguage { get; set; }

        public string ContentMD5 { get; set; }

        public string ContentType { get; set; }

        public long Length { get; internal set; }

        public DateTime? Snapshot { get; internal set; }

        public LeaseState LeaseState { get; internal set; }

        public DateTime? CopyCompletedAt { get; internal set; }

        public CopyStatus CopyStatus { get; internal set; }

        public string CopyStatusDescription { get; internal set; }

        public string CopySource { get; internal set; }

        public long? CopyBytesSoFar { get; internal set; }

        public long? CopyBytesTotal { get; internal set; }

        public string CopyId { get; internal set; }

        /// <summary>
        /// Calls the base first so the name and other base fields are stored alongside these keys.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("BlobType", this.BlobType);
            info.AddValue("CacheControl", this.CacheControl);
            info.AddValue("ContentEncoding", this.ContentEncoding);
            info.AddValue("ContentLanguage", this.ContentLanguage);
            info.AddValue("ContentMD5", this.ContentMD5);
            info.AddValue("ContentType", this.ContentType);
            info.AddValue("Length", this.Length);
            info.AddValue("Snapshot", this.Snapshot);
        }

        public NameValueCollection Metadata { get; internal set; }
    }
}
