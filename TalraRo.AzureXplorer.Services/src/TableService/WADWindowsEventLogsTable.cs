namespace TalraRo.AzureXplorer.Services.TableService
{
    using System.Data.Services.Common;

    /// <summary>
    /// A row of the Windows Azure Diagnostics Windows event log table.
    /// </summary>
    [DataServiceKey("PartitionKey", "RowKey")]
    public class WADWindowsEventLogsTable
    {
        public string PartitionKey { get; set; }

        public string RowKey { get; set; }

        public long EventTickCount { get; set; }

        public string DeploymentId { get; set; }

        public string Role { get; set; }

        public string RoleInstance { get; set; }

        public int Level { get; set; }

        public int EventId { get; set; }

        public string ProviderName { get; set; }

        public string Description { get; set; }
    }
}
