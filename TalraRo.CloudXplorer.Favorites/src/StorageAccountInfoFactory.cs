/*
 * Supplies account info for the favorites account type. Every overload ignores its arguments
 * (shared access URI, name and key, or stored XML) and returns a new StorageAccountInfo, whose
 * fixed name makes all results equal.
 */
using System.ComponentModel.Composition;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Favorites
{
    [Export(typeof(IStorageAccountInfoFactory))]
    [ExportMetadata("AccountType", StorageAccountType.Favorites)]
    public class StorageAccountInfoFactory : IStorageAccountInfoFactory
    {
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            return new StorageAccountInfo();
        }

        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            return new StorageAccountInfo();
        }

        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
        {
            return new StorageAccountInfo();
        }
    }
}
