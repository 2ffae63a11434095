/*
 * Reply to a list-buckets request, carrying the bucket entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class ListBucketsResponse
    {
        /// <summary>
        /// It is null when the JSON has no buckets array.
        /// </summary>
        [DataMember(Name = "buckets", EmitDefaultValue = false)]
        public IEnumerable<Bucket> Buckets { get; set; }

        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
