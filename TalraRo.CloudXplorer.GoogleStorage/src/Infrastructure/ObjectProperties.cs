/*
 * Carries the metadata of one stored object or object version: size, ETag, timestamps, owner,
 * version and live state, plus settable HTTP content headers. Identity is the object name alone.
 * The fields are written and read back through ISerializable under fixed keys, on top of the base
 * class data.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    [Serializable]
    public class ObjectProperties
        : BaseProperties, ISerializable, IEquatable<ObjectProperties>
    {
        public long? Length { get; internal set; }

        public string ETag { get; internal set; }

        public DateTime? LastModified { get; internal set; }

        public GsOwner Owner { get; internal set; }

        public string VersionId { get; internal set; }

        public bool? IsLive { get; internal set; }

        public DateTime? DeletedTime { get; internal set; }

        public ObjectProperties(string name)
            : base(name)
        {
        }

        protected ObjectProperties(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
            // Each key read here must match a key written in GetObjectData; Metadata is written by
            // neither, so it is null after deserialization.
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
            DeletedTime = (DateTime?)info.GetValue("DeletedTime", typeof(DateTime?));
            Owner = (GsOwner)info.GetValue("Owner", typeof(GsOwner));
        }

        public string CacheControl { get; set; }

        public string ContentEncoding { get; set; }

        public string ContentType { get; set; }

        public string ContentDisposition { get; set; }

        public string ContentLanguage { get; set; }

        public NameValueCollection Metadata { get; set; }

        public decimal? Generation
        {
            get
            {
                decimal generation;
                // Parses VersionId as a decimal, e.g. "1592841211245189" gives 1592841211245189; a
                // missing or non-numeric id gives null, and the parse follows the current culture.
                if (!string.IsNullOrEmpty(VersionId) && decimal.TryParse(VersionId, out generation))
                {
                    return generation;
                }

                return null;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ObjectProperties;
            if (other != null)
            {
                return this.Equals(other);
            }

            // Arguments that are not ObjectProperties fall back to the base class comparison.
            return base.Equals(obj);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is added first, matching the base constructor call in the deserialization
            // constructor.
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
            info.AddValue("Owner", Owner);
            info.AddValue("IsLive", IsLive);
            info.AddValue("DeletedTime", DeletedTime);
        }

        public override int GetHashCode()
        {
            // Hashing only the name keeps the hash in line with Equals, so versions of one object
            // with different VersionId values count as equal and share a hash.
            return this.Name.GetHashCode();
        }

        public bool Equals(ObjectProperties other)
        {
            // Names compare with the current culture; every other property, VersionId included, is
            // ignored.
            return String.Equals(other.Name, Name, StringComparison.CurrentCulture);
        }
    }
}
