using System.Linq;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.LogViewer
{
    /// <summary>
    /// Reads the applications' trace logs (WADLogsTable) of the deployment.
    /// </summary>
    internal class AzureLogLoader : LogLoaderBase
    {
        public override void Execute()
        {
            var client = new WADLogsTableContext(Account)
            {
                IgnoreMissingProperties = true,
                MergeOption = System.Data.Services.Client.MergeOption.NoTracking,
                ResolveType = value => typeof(WADLogsTable)
            };

            string fromPartitionKey = From.Ticks.ToString("D19");
            string toPartitionKey = To.Ticks.ToString("D19");

            var q = client.WADLogsTable
                .Where(
                    c => c.PartitionKey.CompareTo(fromPartitionKey) >= 0 &&
                         c.PartitionKey.CompareTo(toPartitionKey) <= 0 &&
                         c.DeploymentId == this.Deployment.PrivateId);

            string partitionKey = null;
            string rowKey = null;
            do
            {
                var messages = client.GetEntities(q as System.Data.Services.Client.DataServiceQuery<WADLogsTable>, ref partitionKey, ref rowKey).ToList();

                var list = messages
                    .Select(x => new LogEntry
                    {
                        Level = x.Level,
                        EventId = x.EventId,
                        PartitionKey = GetCachedValue(x.PartitionKey),
                        RowKey = GetCachedValue(x.RowKey),
                        EventTickCount = x.EventTickCount,
                        Source = GetCachedValue(x.RoleInstance),
                        SourceRole = GetCachedValue(x.Role),
                        Message = GetCachedValue(x.Message),
                    }).ToList();

                if (!this.ProgressCallback(list))
                {
                    break;
                }
            } while (partitionKey != null);
        }
    }
}
