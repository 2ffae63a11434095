/*
 * Bucket properties that add a creation time to BaseProperties, with custom serialization and
 * name-based equality. The serialization constructor lets the base restore its data, then reads
 * CreatedAt under the same key GetObjectData writes after the base data.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class BucketProperties : BaseProperties, ISerializable, IEquatable<BucketProperties>
    {
        public DateTime CreatedAt { get; internal set; }

        public BucketProperties(string name) : base(name)
        {
        }

        protected BucketProperties(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.CreatedAt = info.GetDateTime("CreatedAt");
        }

        public override bool Equals(object obj)
        {
            var properties = obj as BucketProperties;
            // Objects that are not BucketProperties fall back to the base comparison.
            return properties == null ? base.Equals(obj) : this.Equals(properties);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("CreatedAt", this.CreatedAt);
        }

        public override int GetHashCode()
        {
            // The hash uses only Name, so buckets with different creation times but the same name
            // in another case hash and compare alike.
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(Name);
        }

        public bool Equals(BucketProperties other)
        {
            // Names compare ignoring case under the current culture, and GetHashCode hashes the
            // name with the same comparer, so two names equal here hash alike.
            return string.Equals(this.Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
