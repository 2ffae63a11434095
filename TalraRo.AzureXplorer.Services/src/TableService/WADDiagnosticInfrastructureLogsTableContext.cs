/*
 * Provides a table data-service context for the storage account passed to the base constructor,
 * and exposes queries over the table named by TableName.
 */
using System.Data.Services.Client;
using System.Linq;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.TableService
{
    /// <summary>
    /// Represents a data context for WadDiagnosticInfrastructureLogs A table.
    /// </summary>
    public class WADDiagnosticInfrastructureLogsTableContext : TableStorageDataServiceContext
    {
        public const string TableName = "WADDiagnosticInfrastructureLogsTable";

        public WADDiagnosticInfrastructureLogsTableContext(IStorageAccount acc)
            : base(acc)
        {
        }

        public IQueryable<WADDiagnosticInfrastructureLogsTable> WADDiagnosticInfrastructureLogsTable
        {
            get
            {
                // CreateQuery builds a new query on each access, and nothing is sent until that
                // query is enumerated.
                return this.CreateQuery<WADDiagnosticInfrastructureLogsTable>(TableName);
            }
        }
    }
}
