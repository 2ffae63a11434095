/*
 * Finds saved dev storage accounts by name for the persistence base class.
 */
using System.ComponentModel.Composition;
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [global::System.ComponentModel.Composition.Export(typeof(IPersistenceManager))]
	[ExportMetadata("AccountType", StorageAccountType.AzureDevStorage)]
	public class DevStoragePersistenceManager : PersistenceManager
    {
        protected override IStorageAccount FindAccount(string name, string endpoint)
        {
            var accounts = IoC.Resolve<IAccountManager>().Accounts;

            // The endpoint argument is ignored. Matching is done by comparing the stored info with
            // a DevStorageAccountInfo that has only AccountName set. The first match is returned,
            // or null if none matches.
            return accounts.FirstOrDefault(
                x => x.Type == StorageAccountType.AzureDevStorage 
                    && new DevStorageAccountInfo{AccountName = name}.Equals(x.AccountInfo));
        }
    }
}
