/*
 * Holds the storage account, fixed at construction, and a table name that can be set afterward for
 * creating a domain.
 */
namespace TalraRo.TableXplorer.SimpleDB.UI
{
    using TalraRo.TableXplorer.Common.Storage;

    internal class CreateDomainModel
    {
        public IStorageAccount StorageAccount { get; private set; }
        public string TableName { get; set; }

        public CreateDomainModel(IStorageAccount account)
        {
            this.StorageAccount = account;
        }
    }
}
