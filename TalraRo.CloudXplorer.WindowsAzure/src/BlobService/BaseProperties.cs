using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// Serializes its fields by hand; subclasses that add state must override GetObjectData and
    /// read the same keys back in their own constructor.
    /// </summary>
    [Serializable]
    public class BaseProperties : ISerializable
    {
        /// <summary>
        /// Gets the name of the blob. To get the absolute
        /// name, use the URI.
        /// </summary>
        public string Name { get; internal set; }

        public BaseProperties(string name)
        {
            // The name is required and may be empty but not null, so Name is never null after this
            // constructor.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
        }

        protected BaseProperties(SerializationInfo info, StreamingContext context)
        {
            // Keys must match those written in GetObjectData.
            Name = info.GetString("Name");
            ETag = info.GetString("ETag");
            LastModifiedUtc = info.GetDateTime("LastModifiedUtc");
        }

        /// <summary>
        /// Gets the ETag for this blob.
        /// </summary>
        public string ETag { get; internal set; }

        /// <summary>
        /// Gets the date and time that the blob was last modified.
        /// </summary>
        public DateTime LastModifiedUtc { get; set; }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("ETag", ETag);
            info.AddValue("LastModifiedUtc", LastModifiedUtc);
        }
    }
}
