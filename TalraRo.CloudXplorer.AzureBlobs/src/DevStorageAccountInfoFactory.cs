/*
 * Exported through MEF as the account-info factory for the dev storage account type. It builds
 * accounts from a name and key or from XML via DevStorageAccountInfo.Load, and returns null for a
 * shared access URI.
 */
using TalraRo.CloudXplorer.Common.Storage;
using System.Xml.Linq;
using System.ComponentModel.Composition;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Export(typeof(IStorageAccountInfoFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AzureDevStorage)]
    public class DevStorageAccountInfoFactory : IStorageAccountInfoFactory
    {
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            return null;
        }

        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            // The setters validate here: an empty name throws, and a non-base64 key throws
            // ArgumentException.
            return new DevStorageAccountInfo() { AccountName = accountName, AccountKey = accountKey };
        }

        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
        {
            return DevStorageAccountInfo.Load(element, decrypt, userScope);
        }
    }
}
