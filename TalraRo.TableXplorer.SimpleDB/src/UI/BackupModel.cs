
/*
 * Holds the storage account a backup works on; the account is set only in the constructor.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    class BackupModel
    {
        public IStorageAccount Account { get; private set; }

        public BackupModel(IStorageAccount account)
        {
            this.Account = account;
        }
    }
}
