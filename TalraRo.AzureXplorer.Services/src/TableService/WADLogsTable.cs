namespace TalraRo.AzureXplorer.Services.TableService
{
    using System.Data.Services.Common;

    /// <summary>
    /// A row of the Windows Azure Diagnostics trace log table.
    /// </summary>
    [DataServiceKey("PartitionKey", "RowKey")]
    public class WADLogsTable
    {
        public string PartitionKey { get; set; }

        public string RowKey { get; set; }

        public long EventTickCount { get; set; }

        public string DeploymentId { get; set; }

        public string Role { get; set; }

        public string RoleInstance { get; set; }

        public int Level { get; set; }

        public int EventId { get; set; }

        public string Message { get; set; }
    }
}
