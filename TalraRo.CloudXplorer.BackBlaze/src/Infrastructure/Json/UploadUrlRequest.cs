/*
 * Request body that asks for an upload target in one bucket by its bucket id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class UploadUrlRequest
    {
        [DataMember(Name= "bucketId", EmitDefaultValue = false)]
        public string BucketId { get; set; }

        [JsonExtensionData(WriteData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
