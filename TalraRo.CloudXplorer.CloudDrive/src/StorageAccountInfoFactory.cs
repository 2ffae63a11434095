/*
 * Creates account info objects for this storage type and is exported with CloudDrive AccountType
 * metadata. The XML overload defers to StorageAccountInfo.Load.
 */
using System.ComponentModel.Composition;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive
{
    [Export(typeof(IStorageAccountInfoFactory))]
    [ExportMetadata("AccountType", StorageAccountType.CloudDrive)]
    public class StorageAccountInfoFactory : IStorageAccountInfoFactory
    {
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            // ignore
            return null;
        }

        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            // Only the account name is used, and the result has UseHttps set to true by the
            // constructor.
            return new StorageAccountInfo(accountName);
        }

        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
        {
            return StorageAccountInfo.Load(element, decrypt, userScope);
        }
    }
}
