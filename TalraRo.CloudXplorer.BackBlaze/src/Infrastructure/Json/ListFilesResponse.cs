/*
 * One page of file entries. NextFileName carries where the next page starts when present.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class ListFilesResponse
    {
        [DataMember(Name = "files", EmitDefaultValue = false)]
        public IEnumerable<File> Files { get; set; }

        [DataMember(Name = "nextFileName", EmitDefaultValue = false)]
        public string NextFileName { get; set; }

        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
