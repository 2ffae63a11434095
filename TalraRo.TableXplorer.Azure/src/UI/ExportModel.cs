/*
 * Carries the storage account and table name for an export; the table stays settable, and the
 * service URI is fixed.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class ExportModel
    {
        public string Table { get; set; }

        public IStorageAccount Account { get; private set; }

        public string ServiceBaseUri => "https://table.core.windows.net";

        public ExportModel(IStorageAccount account, string table)
        {
            Table = table;
            Account = account;
        }
    }
}
