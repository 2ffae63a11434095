/*
 * Reply to a create-bucket request, carrying the new bucket's id, name and type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class CreateBucketResponse
    {
        [DataMember(Name = "bucketId", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "bucketName", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "bucketType", EmitDefaultValue = false)]
        public string Type { get; set; }
        
        /// <summary>
        /// Any other returned fields are collected here on read.
        /// </summary>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
