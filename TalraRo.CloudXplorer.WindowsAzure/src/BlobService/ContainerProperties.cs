/*
 * Container properties that reuse the name, ETag and last-modified handling and serialization of
 * BaseProperties, and add equality based only on the name.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    [Serializable]
    public class ContainerProperties : BaseProperties
    {
        public ContainerProperties(string name) : base(name)
        {
        }

        protected ContainerProperties(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override bool Equals(object obj)
        {
            ContainerProperties properties = obj as ContainerProperties;
            // Names are compared case-sensitively under the current culture. ETag and
            // LastModifiedUtc are ignored, which matches GetHashCode using only Name.
            return properties != null ? string.Compare(properties.Name, Name, StringComparison.CurrentCulture) == 0 : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
