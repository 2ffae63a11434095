namespace TalraRo.AzureXplorer.Services.BlobService
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a blob's or blob container's properties.
    /// </summary>
    [Serializable]
    public class BaseProperties : ISerializable
    {
        /// <summary>
        /// Gets Name of this blob.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseProperties"/> class.
        /// </summary>
        /// <param name="name">Name of blob.</param>
        public BaseProperties(string name)
        {
            // Only null is rejected; an empty name is accepted here, unlike queue names.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            Name = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseProperties"/> class.
        /// </summary>
        protected BaseProperties(SerializationInfo info, StreamingContext context)
        {
            // Key names must match those written in GetObjectData, or deserialization throws.
            Name = info.GetString("Name");
            ETag = info.GetString("ETag");
            LastModifiedUtc = info.GetDateTime("LastModifiedUtc");
        }
        
        /// <summary>
        /// Gets Etag.
        /// </summary>
        public string ETag { get; internal set; }

        /// <summary>
        /// Gets Last modified at
        /// </summary>
        public DateTime LastModifiedUtc { get; set; }

        /// <summary>
        /// Gets serialization info.
        /// </summary>
        public virtual void GetObjectData(
            SerializationInfo info,
            StreamingContext context)
        {
            // Only these three values are saved; subclasses add their own after calling this.
            info.AddValue("Name", Name);
            info.AddValue("ETag", ETag);
            info.AddValue("LastModifiedUtc", LastModifiedUtc);
        }
    }
}
