/*
 * Request body for creating a bucket: account id, bucket name and type. Null properties are left
 * out of the JSON.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class CreateBucketRequest
    {
        [DataMember(Name = "accountId", EmitDefaultValue = false)]
        public string AccountId { get; set; }

        [DataMember(Name = "bucketName", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "bucketType", EmitDefaultValue = false)]
        public string Type { get; set; }

        /// <summary>
        /// Entries added here are written as extra top-level JSON properties.
        /// </summary>
        [JsonExtensionData(WriteData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
