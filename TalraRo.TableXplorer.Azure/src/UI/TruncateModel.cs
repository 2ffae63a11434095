/*
 * Pairs a storage account, fixed once constructed, with a table name that can still be changed
 * afterwards.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class TruncateModel
    {
        public string Table { get; set; }

        public IStorageAccount Account { get; private set; }

        public TruncateModel(IStorageAccount account, string table)
        {
            Table = table;
            Account = account;
        }
    }
}
