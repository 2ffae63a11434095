/*
 * Holds the target account and table for an import. The table name can be changed later, but the
 * account cannot.
 */
namespace TalraRo.TableXplorer.SimpleDB.UI
{
    using TalraRo.TableXplorer.Common.Storage;
    using TalraRo.TableXplorer.SimpleDB.Infrastructure;

    internal class ImportModel
    {
        public string Table { get; set; }

        public IStorageAccount Account { get; private set; }

        public ImportModel(IStorageAccount account, string table)
        {
            this.Table = table;
            this.Account = account;
        }
    }
}
