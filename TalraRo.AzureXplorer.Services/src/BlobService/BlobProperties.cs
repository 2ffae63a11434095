namespace TalraRo.AzureXplorer.Services.BlobService
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a blob's properties.
    /// </summary>
    [Serializable]
    public class BlobProperties : BaseProperties
    {
        /// <summary>
        /// Reserved name for a marker blob; code that uses it can tell it apart from real blobs by
        /// this exact string.
        /// </summary>
        internal const string PlaceHolderBlobName = "$$$.$$$";

        /// <summary>
        /// Initializes a new instance of the <see cref="BlobProperties"/> class.
        /// </summary>
        /// <param name="name">Name of blob.</param>
        public BlobProperties(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlobProperties"/> class.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected BlobProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // These read keys must stay in step with the override of GetObjectData below, since a
            // missing key throws on load.
            BlobType = (BlobType)info.GetValue("BlobType", typeof(BlobType));
            CacheControl = info.GetString("CacheControl");
            ContentEncoding = info.GetString("ContentEncoding");
            ContentLanguage = info.GetString("ContentLanguage");
            ContentMD5 = info.GetString("ContentMD5");
            ContentType = info.GetString("ContentType");
            Length = info.GetInt64("Length");
            // The nullable snapshot is stored as an object, so it is read back with GetValue and a
            // cast.
            Snapshot = (DateTime?)info.GetValue("Snapshot", typeof(DateTime?));
        }

        /// <summary>
        /// Gets the blob type.
        /// </summary>
        public BlobType BlobType { get; internal set; }

        /// <summary>
        /// Gets or sets the content of the cache control HTTP header field.
        /// </summary>
        public string CacheControl { get; set; }

        /// <summary>
        /// Gets or sets the content of the content-encoding HTTP header field.
        /// </summary>
        public string ContentEncoding { get; set; }

        /// <summary>
        /// Gets or sets the content of the content-language HTTP header field.
        /// </summary>
        public string ContentLanguage { get; set; }

        /// <summary>
        /// Gets or sets the content of the content-md5 HTTP header field.
        /// </summary>
        public string ContentMD5 { get; set; }

        /// <summary>
        /// Gets or sets the content of the content-type HTTP header field.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets length.
        /// </summary>
        public long Length { get; internal set; }

        /// <summary>
        /// Gets snapshot time.
        /// </summary>
        public DateTime? Snapshot { get; internal set; }

        /// <summary>
        /// Gets the date/time that the copy operation to this blob (either a BEGIN COPY operation or a PUT BLOB) completed.
        /// </summary>
        public DateTime? CopyCompletedAt { get; internal set; }

        /// <summary>
        /// Gets the status of the copy operation who's destination is this blob.
        /// </summary>
        public CopyStatus CopyStatus { get; internal set; }

        /// <summary>
        /// Gets a description for the copy status (typically used to indicate failure).
        /// </summary>
        public string CopyStatusDescription { get; internal set; }

        /// <summary>
        /// Gets the URI of the source blob for the copy operation that has this blob as a destination, and null for all other cases.
        /// </summary>
        public string CopySource { get; internal set; }

        /// <summary>
        /// Gets the number of bytes copied in this version of the blob during the copy operation that has this blob as a destination.
        /// Returns null for all other cases.
        /// </summary>
        public long? CopyBytesSoFar { get; internal set; }

        /// <summary>
        /// Gets the number of bytes in the source blob for the copy operation that has this blob as a destination.
        /// Returns null for all other cases.
        /// </summary>
        public long? CopyBytesTotal { get; internal set; }

        /// <summary>
        /// Gets the ID of the copy operation that has this blob as a destination.
        /// Returns null for all other cases.
        /// </summary>
        public string CopyId { get; internal set; }

        /// <summary>
        /// Gets serialization info.
        /// </summary>
        public override void GetObjectData(
            SerializationInfo info,
            StreamingContext context)
        {
            // The base data is written first and read first, through the base serialization
            // constructor.
            base.GetObjectData(info, context);

            info.AddValue("BlobType", BlobType);
            info.AddValue("CacheControl", CacheControl);
            info.AddValue("ContentEncoding", ContentEncoding);
            info.AddValue("ContentLanguage", ContentLanguage);
            info.AddValue("ContentMD5", ContentMD5);
            info.AddValue("ContentType", ContentType);
            info.AddValue("Length", Length);
            // The copy properties are not serialized, so after a round trip they come back null or
            // at their defaults.
            info.AddValue("Snapshot", Snapshot);
        }
    }
}
