/*
 * Describes a blob container on top of BaseProperties, adding the serialization constructor and
 * name-based equality: two ContainerProperties whose names match under the current culture compare
 * equal, the hash code is taken from the name, and other objects fall back to the base comparison.
 */
namespace TalraRo.AzureXplorer.Services.BlobService
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ContainerProperties : BaseProperties
    {
        public ContainerProperties(string name)
            : base(name)
        {
        }

        protected ContainerProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override bool Equals(object obj)
        {
            var cp = obj as ContainerProperties;
            if (cp != null)
            {
                return string.Compare(cp.Name, this.Name, StringComparison.CurrentCulture) == 0;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }
    }
}
