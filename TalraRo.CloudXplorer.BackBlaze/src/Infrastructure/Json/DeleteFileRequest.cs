/*
 * Request body that names one file version to delete by both its id and its name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class DeleteFileRequest
    {
        [DataMember(Name = "fileId", EmitDefaultValue = false)]
        public string FileId { get; set; }

        [DataMember(Name = "fileName", EmitDefaultValue = false)]
        public string FileName { get; set; }

        [JsonExtensionData(WriteData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
