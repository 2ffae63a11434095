/*
 * Holds the storage account for a backup, alongside a fixed table service base URI that ignores
 * the account.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class BackupModel
    {
        public IStorageAccount Account { get; private set; }

        public string ServiceBaseUri => "https://table.core.windows.net";

        public BackupModel(IStorageAccount account)
        {
            Account = account;
        }
    }
}
