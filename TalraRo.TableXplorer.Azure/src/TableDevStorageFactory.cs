using System;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Azure
{
    /// <summary>
    /// A strongly-typed factory class that contains method signatures for instantiating Azure table storage business objects.
    /// </summary>
    public class TableDevStorageFactory : IStorageFactory
    {
        /// <summary>
        /// Create a new TableDevStorageFactory.
        /// </summary>
        public TableDevStorageFactory()
        {
        }

        /// <summary>
        /// Creates an IStorageAccountInfo instance.
        /// </summary>
        /// <param name="accountName">The storage account name.</param>
        /// <param name="accountKey">The storage account key.</param>
        /// <param name="useHttps">Indicates to use HTTPs.</param>
        /// <returns></returns>
        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            // The property setters validate here, so a null or empty name, or a key that is not
            // Base64, throws from this call. The name is assigned first, so a bad name is reported
            // before a bad key.
            var info = new TableDevStorageAccountInfo
                {
                    AccountName = accountName,
                    AccountKey = accountKey
                };
            return info;
        }

        /// <summary>
        /// Creates an ITableStorage instance.
        /// </summary>
        /// <param name="accountInfo">The storage account information.</param>
        /// <returns></returns>
        public ITableStorage CreateTableStorage(IStorageAccountInfo accountInfo)
        {
            // Each call returns a new instance that starts with the shared default retry policy.
            return new TableStorage(accountInfo);
        }

        /// <summary>
        /// Returns a data context specific to the storage account information.
        /// </summary>
        /// <param name="accountInfo">The storage account information.</param>
        /// <returns></returns>
        public ITableDataContext CreateDataContext(IStorageAccountInfo accountInfo)
        {
            return new TableStorageDataServiceContext(accountInfo);
        }

        /// <summary>
        /// Creates an ITableEntity instance.
        /// </summary>
        /// <returns></returns>
        public ITableEntity CreateTableEntity()
        {
            // Only the timestamp is set, taken from local time and converted to UTC; the keys and
            // the property list stay empty for the caller to fill.
            return new TableEntity
                {
                    Timestamp = DateTime.Now.ToUniversalTime()
                };
        }

        /// <summary>
        /// Creates an ITableEntityProperty instance.
        /// </summary>
        /// <returns></returns>
        public ITableEntityProperty CreateTableEntityProperty()
        {
            return new TableEntityProperty();
        }
    }
}
