/*
 * Exported through MEF as the IStorageAccountInfoFactory for the WindowsAzure account type, it
 * creates a StorageAccountInfo by copying each argument unchanged into the matching property, with
 * no checking of the name, key or domain.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    [System.ComponentModel.Composition.Export(typeof(IStorageAccountInfoFactory))]
    [System.ComponentModel.Composition.ExportMetadata("AccountType", StorageAccountType.WindowsAzure)]
    public class StorageAccountInfoFactory : IStorageAccountInfoFactory
    {
        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, string domain, string displayName,
            string groupName, bool useHttps)
        {
            return new StorageAccountInfo
            {
                AccountName = accountName,
                AccountKey = accountKey,
                DomainName = domain,
                DisplayName = displayName,
                GroupName = groupName,
                UseHttps = useHttps
            };
        }
    }
}
