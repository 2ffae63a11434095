/*
 * Base for named S3 items: the name must be non-null, though empty is allowed, and only this
 * assembly can change it. Serialization stores just the name under the key Name, which the
 * protected constructor reads back, so subclasses with more state must override GetObjectData and
 * restore that state themselves.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class BaseProperties : ISerializable
    {
        public string Name { get; internal set; }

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
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
        }
    }
}
