/*
 * Holds the storage account, fixed once constructed, together with a table name that can be set at
 * any time.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class CreateTableModel
    {
        public IStorageAccount StorageAccount { get; private set; }

        public string TableName { get; set; }

        public CreateTableModel(IStorageAccount account)
        {
            StorageAccount = account;
        }
    }
}
