/*
 * Gives a typed, LINQ-queryable view of the WADLogsTable table on top of the signed, retrying
 * table context; each read of the property builds a new query.
 */
using System.Linq;

using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.TableService
{
	public class WADLogsTableContext : TableStorageDataServiceContext
	{
		public const string TableName = "WADLogsTable";

		public IQueryable<WADLogsTable> WADLogsTable
		{
			get
			{
				return
				(
					from T in this.CreateQuery<WADLogsTable>(TableName)
					select T
				);
			}
		}

		public WADLogsTableContext(IStorageAccount acc)
			: base(acc)
		{
		}
	}
}
