/*
 * Shape of a JSON error body from the service. RequestHelper copies Code and Message into the
 * storage exception's error info.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class ErrorResponse
    {
        [DataMember(Name = "code", EmitDefaultValue = false)]
        public string Code { get; set; }

        /// <summary>
        /// It is nullable so a missing status stays null instead of 0.
        /// </summary>
        [DataMember(Name = "status", EmitDefaultValue = false)]
        public int? Status { get; set; }

        [DataMember(Name = "message", EmitDefaultValue = false)]
        public string Message { get; set; }
        
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
