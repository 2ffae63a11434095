/*
 * Holds the metadata of one stored object (content headers, size, ETag, timestamps, owner, storage
 * class, encryption and version state) and lets it round-trip through .NET serialization.
 * GetObjectData writes each value under a string key after the base type writes its part, and the
 * protected constructor reads the same keys back. Equality and hashing rest only on Name, so two
 * instances with the same name match whatever their other values.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class ObjectProperties : BaseProperties, ISerializable
    {
        #region Constructor

        public ObjectProperties(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Deserialization constructor called by the formatter. Every key read here must match a
        /// key written in GetObjectData, or the lookup throws a SerializationException. Keys are
        /// found by name, so the read order need not follow the write order.
        /// </summary>
        protected ObjectProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Nullable values are read with GetValue and their nullable type, so a stored null
            // comes back as null instead of failing a conversion.
            LastModified = (DateTime?)info.GetValue("LastModified", typeof(DateTime?));
            ETag = info.GetString("ETag");
            CacheControl = info.GetString("CacheControl");
            ContentEncoding = info.GetString("ContentEncoding");
            ContentType = info.GetString("ContentType");
            ContentDisposition = info.GetString("ContentDisposition");
            ContentLanguage = info.GetString("ContentLanguage");
            Length = (long?)info.GetValue("Length", typeof(long?));
            VersionId = info.GetString("VersionId");
            IsLive = (bool?)info.GetValue("IsLive", typeof(bool?));
            IsDeleteMarker = info.GetBoolean("IsDeleteMarker");

            // Enums are stored as their int value. The cast back yields whatever number was saved,
            // even one that names no member.
            StorageClass = (S3StorageClass)info.GetInt32("StorageClass");
            Encryption = (S3EncryptionMethod)info.GetInt32("Encryption");
            Expires = (DateTime?)info.GetValue("Expires", typeof(DateTime?));
            Owner = (S3Owner)info.GetValue("Owner", typeof(S3Owner));
        }

        #endregion

        #region Public properties

        public string CacheControl { get; set; }

        public string ContentEncoding { get; set; }

        public string ContentType { get; set; }

        public string ContentDisposition { get; set; }

        public string ContentLanguage { get; set; }

        /// <summary>
        /// This setter and the other internal setters mean that only this assembly fills the values
        /// reported by the store.
        /// </summary>
        public long? Length { get; internal set; }

        public string ETag { get; internal set; }

        public DateTime? LastModified { get; internal set; }

        public S3Owner Owner { get; internal set; }

        public S3StorageClass StorageClass { get; internal set; }

        public S3EncryptionMethod Encryption { get; set; }

        internal string EncryptionKeyId { get; set; }

        public DateTime? Expires { get; set; }

        public NameValueCollection Metadata { get; set; }

        public string VersionId { get; internal set; }

        public bool? IsLive { get; internal set; }

        public bool IsDeleteMarker { get; internal set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Uses the typed Equals when obj is an ObjectProperties and hands any other object to the
        /// base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            var objectProperties = obj as ObjectProperties;

            return objectProperties != null ? Equals(objectProperties) : base.Equals(obj);
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Each property goes under the key the deserialization constructor expects. Enums are
        /// converted to int to match its GetInt32 reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            
            info.AddValue("LastModified", LastModified);
            info.AddValue("ETag", ETag);
            info.AddValue("CacheControl", CacheControl);
            info.AddValue("ContentEncoding", ContentEncoding);
            info.AddValue("ContentType", ContentType);
            info.AddValue("ContentDisposition", ContentDisposition);
            info.AddValue("ContentLanguage", ContentLanguage);
            info.AddValue("Length", Length);
            info.AddValue("VersionId", VersionId);
            info.AddValue("StorageClass", (int)StorageClass);
            info.AddValue("Encryption", (int)Encryption);
            info.AddValue("Expires", Expires);
            info.AddValue("Owner", Owner);
            info.AddValue("IsLive", IsLive);
            info.AddValue("IsDeleteMarker", IsDeleteMarker);
        }

        #endregion

        #region Object overrides

        /// <summary>
        /// Hashes Name alone, matching Equals, so equal instances share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Compares names with current-culture rules. For example, two instances named "logs/a.txt"
        /// are equal even when their ETag or Length differ.
        /// </summary>
        public bool Equals(ObjectProperties other)
        {
            return string.Equals(other.Name, Name, StringComparison.CurrentCulture);
        }

        #endregion
    }
}
