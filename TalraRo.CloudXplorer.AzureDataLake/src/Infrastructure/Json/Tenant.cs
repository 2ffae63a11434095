using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure.Json
{
    /// <summary>
    /// One directory (tenant) of the tenant list.
    /// </summary>
    [DataContract]
    class Tenant
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "tenantId", EmitDefaultValue = false)]
        public string TenantId { get; set; }
    }
}
