/*
 * Holds a share's properties on top of BaseProperties. It adds an optional quota and bases
 * identity on the name alone, compared without regard to case. GetHashCode lower-cases the name,
 * so names that differ only in case get the same hash.
 */
using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    [Serializable]
    public class ShareProperties : BaseProperties, ISerializable, IEquatable<ShareProperties>
    {
        public ShareProperties(string name) : base(name)
        {
        }

        protected ShareProperties(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public int? Quota { get; internal set; }

        public override int GetHashCode()
        {
            // The name is lower-cased before hashing, so 'Data' and 'data' hash alike.
            return Name.ToLowerInvariant().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ShareProperties;
            if (other != null)
            {
                return Equals(other);
            }
            return base.Equals(obj);
        }

        public bool Equals(ShareProperties other)
        {
            // For example, 'Data' and 'data' compare equal.
            return string.Equals(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
