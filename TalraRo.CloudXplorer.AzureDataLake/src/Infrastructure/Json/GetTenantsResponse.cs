/*
 * JSON shape of a tenant list response: tenants come from the "value" array, and any other fields
 * are kept in AdditionalData.
 */
using Newtonsoft.Json;

using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure.Json
{
    [DataContract]
    class GetTenantsResponse
    {
        [DataMember(Name = "value", EmitDefaultValue = false)]
        public IEnumerable<Tenant> Tenants { get; set; }

        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
