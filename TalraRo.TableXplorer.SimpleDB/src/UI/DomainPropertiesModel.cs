/*
 * Holds the account and table name fixed at construction, plus a size and row count that callers
 * can set later.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    internal class DomainPropertiesModel
    {
        public IStorageAccount Account { get; private set; }
        public string TableName { get; private set; }
        public long Size { get; set; }
        public long RowCount { get; set; }

        public DomainPropertiesModel(IStorageAccount account, string tableName)
        {
            this.Account = account;
            this.TableName = tableName;
        }
    }
}
