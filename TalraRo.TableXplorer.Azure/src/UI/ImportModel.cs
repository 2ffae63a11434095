/*
 * Carries the account and target table for an import; the table stays settable, while the account
 * is fixed when the model is constructed.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class ImportModel
    {
        public string Table { get; set; }
        public IStorageAccount Account { get; private set; }

        public ImportModel(IStorageAccount account, string table)
        {
            Table = table;
            Account = account;
        }
    }
}
