/*
 * Information returned for a single file: its bucket, id, name, content type, length and the SHA-1
 * of its content.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class GetFileResponse
    {
        [DataMember(Name = "bucketId", EmitDefaultValue = false)]
        public string BucketId { get; set; }

        [DataMember(Name = "fileId", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "fileName", EmitDefaultValue = false)]
        public string Name { get; set; }
        
        [DataMember(Name = "contentType", EmitDefaultValue = false)]
        public string ContentType { get; set; }

        [DataMember(Name = "contentLength", EmitDefaultValue = false)]
        public long? Length { get; set; }

        /// <summary>
        /// The SHA-1 is kept as the raw string from the reply, and nothing here checks it.
        /// </summary>
        [DataMember(Name = "contentSha1", EmitDefaultValue = false)]
        public string ContentSha1 { get; set; }

        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
