/*
 * Holds the account and table name for a truncate operation; the table name can be changed later,
 * but the account cannot.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    class TruncateModel
    {
        public TruncateModel(IStorageAccount account, string table) {
            Table = table;
            Account = account;
        }

        public string Table { get; set; }

        public IStorageAccount Account { get; private set; }
    }
}
