/*
 * Reply after uploading a file, carrying its bucket id, its new file id and its name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class UploadFileResponse
    {
        [DataMember(Name = "bucketId", EmitDefaultValue = false)]
        public string BucketId { get; set; }

        [DataMember(Name = "fileId", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "fileName", EmitDefaultValue = false)]
        public string Name { get; set; }
        
        /// <summary>
        /// Any other returned fields are collected here on read.
        /// </summary>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
