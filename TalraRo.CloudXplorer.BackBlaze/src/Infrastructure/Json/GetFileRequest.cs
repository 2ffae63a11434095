/*
 * Request body that asks for one file's information by its file id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class GetFileRequest
    {
        [DataMember(Name = "fileId", EmitDefaultValue = false)]
        public string FileId { get; set; }

        [JsonExtensionData(WriteData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
