/*
 * Request body for one page of file names in a bucket, optionally starting at a given name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class ListFilesRequest
    {
        [DataMember(Name = "bucketId", EmitDefaultValue = false)]
        public string BucketId { get; set; }

        [DataMember(Name = "startFileName", EmitDefaultValue = false)]
        public string StartFileName { get; set; }

        /// <summary>
        /// A value of 0 is left out of the JSON, because EmitDefaultValue is false on a plain int.
        /// </summary>
        [DataMember(Name = "maxFileCount", EmitDefaultValue = false)]
        public int MaxFileCount { get; set; }

        [JsonExtensionData(WriteData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
