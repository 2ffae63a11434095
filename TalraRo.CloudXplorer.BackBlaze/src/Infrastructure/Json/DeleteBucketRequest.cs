/*
 * Request body for deleting one bucket, given by bucket id and account id. Null properties are
 * omitted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class DeleteBucketRequest
    {
        [DataMember(Name = "bucketId", EmitDefaultValue = false)]
        public string BucketId { get; set; }

        [DataMember(Name = "accountId", EmitDefaultValue = false)]
        public string AccountId { get; set; }

        [JsonExtensionData(WriteData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
