/*
 * One file entry inside list-files and list-file-versions replies: id, name, size and upload time.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class File
    {
        [DataMember(Name = "fileId", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "fileName", EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// Size and upload time are nullable, so absent values stay null instead of becoming 0.
        /// </summary>
        [DataMember(Name = "size", EmitDefaultValue = false)]
        public long? Length { get; set; }

        [DataMember(Name = "uploadTimestamp", EmitDefaultValue = false)]
        public long? UploadTime { get; set; }
        
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
