/*
 * Creates Google Drive account info, exported through MEF for that account type. One form builds
 * it from a name and HTTPS flag, and another from XML through StorageAccountInfo.Load. The
 * shared-access-URI form returns null.
 */
namespace TalraRo.CloudXplorer.GoogleDrive
{
    using System.Xml.Linq;
    using System.ComponentModel.Composition;

    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Infrastructure;
    using TalraRo.CloudXplorer.Common.Storage;

    [Export(typeof(IStorageAccountInfoFactory))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    public class StorageAccountInfoFactory : IStorageAccountInfoFactory
    {
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            return null;
        }

        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            return new StorageAccountInfo(accountName, accountKey) { UseHttps = useHttps };
        }

        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
        {
            return StorageAccountInfo.Load(element, decrypt, userScope);
        }
    }
}
