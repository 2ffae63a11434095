/*
 * Builds account info objects for the local development storage emulator, either from a name and
 * key or by handing a saved XML element to DevStorageAccountInfo.Load. It reports its account type
 * as dev storage. The shared-access overload returns null.
 */
using System.Xml.Linq;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure {
  public class DevStorageAccountInfoFactory : IStorageAccountInfoFactory, IStorageAccountContext {
    #region IStorageAccountInfoFactory Members

    public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri) {
      return null;
    }

    public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps) {
      return new DevStorageAccountInfo() { AccountName = accountName, AccountKey = accountKey };
    }

    public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope) {
      return DevStorageAccountInfo.Load(element, decrypt, userScope);
    }

    public StorageAccountType Type {
      get { return StorageAccountType.WindowsAzureDevStorage; }
    }

    #endregion
  }
}
