/*
 * One page of file versions. NextFileName and NextFileId carry the position for the following page
 * when present.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class ListFileVersionsResponse
    {
        /// <summary>
        /// It is null when the JSON has no files array.
        /// </summary>
        [DataMember(Name = "files", EmitDefaultValue = false)]
        public IEnumerable<File> Files { get; set; }

        [DataMember(Name = "nextFileName", EmitDefaultValue = false)]
        public string NextFileName { get; set; }
        
        [DataMember(Name = "nextFileId", EmitDefaultValue = false)]
        public string NextFileId { get; set; }

        [JsonExtensionData(ReadData=true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
