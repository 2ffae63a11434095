/*
 * Exposes the WADWindowsEventLogsTable table of a storage account as a LINQ query source through a
 * table service context.
 */
#region Using Directives
using System.Linq;
using TalraRo.AzureXplorer.Common;
#endregion

namespace TalraRo.AzureXplorer.Services.TableService
{
    public class WADWindowsEventLogsTableContext : TableStorageDataServiceContext
    {
        public const string TableName = "WADWindowsEventLogsTable";
        public WADWindowsEventLogsTableContext(IStorageAccount acc) : base(acc)
        {
        }

        public IQueryable<WADWindowsEventLogsTable> WADWindowsEventLogsTable
        {
            get
            {
                // Each access creates a new query against the table named by TableName.
                return CreateQuery<WADWindowsEventLogsTable>(TableName);
            }
        }
    }
}
