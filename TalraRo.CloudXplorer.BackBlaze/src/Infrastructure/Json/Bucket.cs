/*
 * Holds one bucket entry from a list-buckets reply and maps its JSON id, name and type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class Bucket
    {
        [DataMember(Name = "bucketId", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "bucketName", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "bucketType", EmitDefaultValue = false)]
        public string Type { get; set; }

        /// <summary>
        /// JSON properties without a mapped member are kept here on read.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
