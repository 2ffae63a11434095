namespace TalraRo.AzureXplorer.Services.TableService
{
    using System.Data.Services.Common;

    /// <summary>
    /// A row of the Windows Azure Diagnostics infrastructure log table.
    /// </summary>
    [DataServiceKey("PartitionKey", "RowKey")]
    public class WADDiagnosticInfrastructureLogsTable
    {
        public string PartitionKey { get; set; }

        public string RowKey { get; set; }

        public long EventTickCount { get; set; }

        public string DeploymentId { get; set; }

        public string Role { get; set; }

        public string RoleInstance { get; set; }

        public int Level { get; set; }

        public string Message { get; set; }
    }
}
