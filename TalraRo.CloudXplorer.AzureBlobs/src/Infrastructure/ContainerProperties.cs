/*
 * Container metadata that adds the lease state to the base properties and defines equality by
 * name, ignoring case.
 */
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    [Serializable]
    public class ContainerProperties : BaseProperties, IEquatable<ContainerProperties>
    {
        public LeaseState LeaseState { get; internal set; }

        public ContainerProperties(string name)
            : base(name)
        {
        }

        protected ContainerProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Other types fall back to the base comparison. Containers named Logs and logs compare
        /// equal and hash alike, since both lower to logs.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ContainerProperties;

            if (other != null)
            {
                return Equals(other);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Name.ToLowerInvariant().GetHashCode();
        }

        public bool Equals(ContainerProperties other)
        {
            return string.Equals(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
