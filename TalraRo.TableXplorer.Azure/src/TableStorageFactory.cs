/*
 * Creates the Azure table-storage implementations behind the common interfaces, so callers can
 * build accounts, storage objects, data contexts and entities without naming concrete types.
 */
using System;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Azure
{
    public class TableStorageFactory : IStorageFactory
    {
        #region IStorageFactory Members

        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            // The setters run in initializer order and validate: an empty name or key throws
            // ArgumentNullException, and a non-base64 key throws ArgumentException. UseHttps, set
            // last, recomputes BaseUri.
            return new TableStorageAccountInfo()
            {
                AccountName = accountName,
                AccountKey = accountKey,
                UseHttps = useHttps
            };
        }

        public ITableStorage CreateTableStorage(IStorageAccountInfo accountInfo)
        {
            return new TableStorage(accountInfo);
        }

        public ITableDataContext CreateDataContext(IStorageAccountInfo accountInfo)
        {
            return new TableStorageDataServiceContext(accountInfo);
        }

        public ITableEntity CreateTableEntity()
        {
            return new TableEntity()
            {
                Timestamp = DateTime.Now.ToUniversalTime()
            };
        }

        public ITableEntityProperty CreateTableEntityProperty()
        {
            return new TableEntityProperty();
        }

        #endregion
    }
}
