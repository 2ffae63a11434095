/*
 * Reads Windows event log rows for one deployment and time range from the diagnostics table, page
 * by page. Each page is turned into LogEntry objects and handed to ProgressCallback. Paging goes
 * on until the service returns no partition continuation or the callback returns false.
 */
using System.Linq;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.LogViewer
{
    class WindowsEventLogLoader : LogLoaderBase
    {
        public override void Execute()
        {
            // With NoTracking the context keeps no copies of the rows it reads.
            // IgnoreMissingProperties skips columns the class lacks, and ResolveType makes every
            // row a WADWindowsEventLogsTable.
            var serviceContext = new WADWindowsEventLogsTableContext(Account) { IgnoreMissingProperties = true, MergeOption = System.Data.Services.Client.MergeOption.NoTracking, ResolveType = value => typeof(WADWindowsEventLogsTable) };

            // Ticks are padded to 19 digits so string comparison follows numeric order. For
            // example, 634000000000000000 becomes "0634000000000000000" and sorts before any
            // 19-digit tick value.
            string from = From.Ticks.ToString("D19");
            string to = To.Ticks.ToString("D19");
            
            var queryable = from c in serviceContext.WADWindowsEventLogsTable where c.PartitionKey.CompareTo(@from) >= 0 && c.PartitionKey.CompareTo(to) <= 0 && c.DeploymentId == Deployment.PrivateId select c;
            
            // Both keys start null to request the first page; GetEntities overwrites them through
            // ref with the position of the next page.
            string continuationPartitionKey = null, continuationRowKey = null;
            do
            {
                var entities = serviceContext.GetEntities(queryable as System.Data.Services.Client.DataServiceQuery<WADWindowsEventLogsTable>, ref continuationPartitionKey, ref continuationRowKey).ToList();

                var page = (from x in entities
                            select new LogEntry
                            {
                                Level = x.Level,
                                EventId = x.EventId,
                                PartitionKey = GetCachedValue(x.PartitionKey),
                                RowKey = GetCachedValue(x.RowKey),
                                EventTickCount = x.EventTickCount,
                                Source = GetCachedValue(x.RoleInstance),
                                SourceRole = GetCachedValue(x.Role),
                                Message = GetCachedValue(x.Description),
                                ProviderName = GetCachedValue(x.ProviderName),
                            }).ToList();
                // A false return from the callback stops paging before the remaining pages are
                // requested.
                if (!ProgressCallback(page)) break;
            } while (continuationPartitionKey != null);
        }
    }
}
