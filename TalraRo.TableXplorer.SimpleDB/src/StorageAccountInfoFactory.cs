/*
 * Creates account descriptors for the Amazon SimpleDB account type, which Type reports. A
 * descriptor is built from an account name and key with an HTTPS flag, or loaded from an XML
 * element with the decrypt and user-scope flags passed on to StorageAccountInfo.Load. Creation
 * from a shared-access URI returns null.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB
{
    public class StorageAccountInfoFactory : TalraRo.TableXplorer.Common.Storage.IStorageAccountInfoFactory,
        TalraRo.TableXplorer.Common.Storage.IStorageAccountContext
    {
        public TalraRo.TableXplorer.Common.Storage.IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            return null;
        }

        public TalraRo.TableXplorer.Common.Storage.IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            // The HTTPS flag is applied after construction through the object initializer.
            return new StorageAccountInfo(accountName, accountKey) { UseHttps = useHttps };
        }

        public TalraRo.TableXplorer.Common.Storage.IStorageAccountInfo CreateAccountInfo(System.Xml.Linq.XElement element, bool decrypt, bool userScope)
        {
            return StorageAccountInfo.Load(element, decrypt, userScope);
        }

        public TalraRo.TableXplorer.Common.Storage.StorageAccountType Type
        {
            get { return Common.Storage.StorageAccountType.AmazonSimpleDB; }
        }
    }
}
