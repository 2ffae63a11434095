/*
 * Reads diagnostic infrastructure log rows for one deployment from table storage, one page at a
 * time. Each page becomes a list of LogEntry objects handed to ProgressCallback. Loading stops
 * when no continuation key comes back or when the callback returns false.
 */
using System;
using System.Linq;
using TalraRo.AzureXplorer.Services.ManagementService;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.LogViewer
{
    internal class DianosticInfrastructureLogLoader : LogLoaderBase
    {
        public override void Execute()
        {
            var client = new WADDiagnosticInfrastructureLogsTableContext(Account);
            // Lets rows hold columns that the entity class lacks without failing the read.
            // NoTracking keeps the context from holding on to every entity it reads.
            client.IgnoreMissingProperties = true;
            client.MergeOption = System.Data.Services.Client.MergeOption.NoTracking;
            
            // Every row, whatever its type name, is read as WADDiagnosticInfrastructureLogsTable.
            client.ResolveType = (value) => typeof(WADDiagnosticInfrastructureLogsTable);

            // Partition keys are tick counts padded with zeros to 19 digits, so comparing them as
            // strings matches comparing the numbers. For example, 634000000000000000 becomes
            // "0634000000000000000". Both ends of the From..To range are inclusive.
            string fromPartitionKey = From.Ticks.ToString("D19");            
            string toPartitionKey = To.Ticks.ToString("D19");

            var q = client.WADDiagnosticInfrastructureLogsTable
                .Where(
                    c => c.PartitionKey.CompareTo(fromPartitionKey) >= 0 &&
                         c.PartitionKey.CompareTo(toPartitionKey) <= 0 &&
                         c.DeploymentId == this.Deployment.PrivateId);

            // These are continuation keys. Both start null, so the first read begins at the start
            // of the query, and GetEntities writes each next page position back into them.
            string partitionKey = null;
            string rowKey = null;
            do
            {
                var messages = client.GetEntities(
                    q as System.Data.Services.Client.DataServiceQuery<WADDiagnosticInfrastructureLogsTable>,
                    ref partitionKey,
                    ref rowKey)
                    .ToList();

                var list = messages
                    .Select(x => new LogEntry
                    {
                        Level = x.Level,
                        PartitionKey = GetCachedValue(x.PartitionKey),
                        RowKey = GetCachedValue(x.RowKey),
                        EventTickCount = x.EventTickCount,
                        Source = GetCachedValue(x.RoleInstance),
                        SourceRole = GetCachedValue(x.Role),
                        Message = GetCachedValue(x.Message != null ? x.Message.Replace("\r\n", "\n").Replace("\n", "\r\n") : null),
                    }).ToList();

                // If the callback returns false, loading is cancelled and no more pages are read.
                if (!this.ProgressCallback(list))
                {
                    break;
                }
            }
            while (partitionKey != null);
        }
    }
}
