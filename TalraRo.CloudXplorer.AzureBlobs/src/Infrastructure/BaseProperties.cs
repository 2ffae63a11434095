/*
 * Holds the name, ETag and last-modified time shared by the storage property types, and carries
 * them through custom ISerializable serialization. The protected constructor reads back the same
 * three keys that GetObjectData writes. Because of this, a derived type that adds fields must
 * extend both methods.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    [Serializable]
    public class BaseProperties : ISerializable
    {
        public string Name { get; internal set; }

        /// <summary>
        /// Rejects a null name, so objects built through this constructor always have one.
        /// </summary>
        public BaseProperties(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            Name = name;
        }

        protected BaseProperties(SerializationInfo info, StreamingContext context)
        {
            Name = info.GetString("Name");
            ETag = info.GetString("ETag");
            LastModifiedUtc = info.GetDateTime("LastModifiedUtc");
        }

        public string ETag { get; internal set; }

        public DateTime LastModifiedUtc { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Derived overrides need to call this base method, or the protected constructor will not
        /// find these keys when the object is deserialized.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("ETag", ETag);
            info.AddValue("LastModifiedUtc", LastModifiedUtc);
        }
    }
}
