/*
 * Request body for one page of file versions in a bucket, optionally starting at a given name and
 * id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class ListFileVersionsRequest
    {
        [DataMember(Name = "bucketId", EmitDefaultValue = false)]
        public string BucketId { get; set; }

        /// <summary>
        /// Null start values are left out of the JSON.
        /// </summary>
        [DataMember(Name = "startFileName", EmitDefaultValue = false)]
        public string StartFileName { get; set; }
        
        [DataMember(Name = "startFileId", EmitDefaultValue = false)]
        public string StartFileId { get; set; }

        /// <summary>
        /// The value is a plain int with EmitDefaultValue false, so a value of 0 is left out of the
        /// JSON entirely.
        /// </summary>
        [DataMember(Name = "maxFileCount", EmitDefaultValue = false)]
        public int MaxFileCount { get; set; }

        [JsonExtensionData(WriteData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
