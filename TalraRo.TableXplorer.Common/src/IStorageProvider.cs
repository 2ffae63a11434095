using System;
using System.Collections.Generic;

namespace TalraRo.TableXplorer.Common
{

    /// <summary>
    /// A property of a table entity.
    /// </summary>
    public interface ITableEntityProperty
    {
        /// <summary>
        /// Gets or sets the type of the property.
        /// </summary>
        /// <value>The type.</value>
        EntityPropertyType Type { get; set; }

        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the property.
        /// </summary>
        /// <value>The value.</value>
        object Value { get; set; }
    }

    /// <summary>
    /// An entity of a table.
    /// </summary>
    public interface ITableEntity
    {
        /// <summary>
        /// The list is get-only, so callers change an entity's properties by adding, removing or
        /// editing items rather than by replacing the list.
        /// </summary>
        IList<ITableEntityProperty> Properties { get; }

        /// <summary>
        /// The helpers in TableStorageHelper identify entities only by PartitionKey and RowKey,
        /// never by Timestamp.
        /// </summary>
        DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the partition key.
        /// </summary>
        /// <value>The partition key.</value>
        string PartitionKey { get; set; }


        /// <summary>
        /// Gets or sets the row key.
        /// </summary>
        /// <value>The row key.</value>
        string RowKey { get; set; }
    }
    /// <summary>
    /// Provides access to the tables of a storage account.
    /// </summary>
    public interface ITableStorage
    {
        /// <summary>
        /// Table-level operations by name. TableStorageHelper does not use this interface; its row
        /// access goes through the ITableDataContext created by IStorageFactory.
        /// </summary>
        IEnumerable<string> ListTables();

        void DeleteTable(string tableName);
        bool TableExists(string tableName);
        bool CreateTable(string tableName);
    }

    /// <summary>
    /// Describes the connection to a storage account.
    /// </summary>
    public interface IStorageAccountInfo
    {
        /// <summary>
        /// ServiceBaseUri is read-only, while BaseUri can be set. The helpers here build only
        /// relative URIs and leave it to the data context to resolve them.
        /// </summary>
        Uri ServiceBaseUri { get; }
        Uri BaseUri { get; set; }

        /// <summary>
        /// Gets or sets the name of the account.
        /// </summary>
        string AccountName { get; set; }

        /// <summary>
        /// Gets or sets the account key.
        /// </summary>
        string AccountKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use HTTPS.
        /// </summary>
        bool UseHttps { get; set; }
    }

    /// <summary>
    /// A storage account.
    /// </summary>
    public interface IStorageAccount
    {
        /// <summary>
        /// Gets the account info.
        /// </summary>
        IStorageAccountInfo AccountInfo { get; }
        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        string DisplayName { get; set; }
        /// <summary>
        /// Gets the account type.
        /// </summary>
        StorageAccountType Type { get; }
    }

    /// <summary>
    /// A creates a provider that can execute against an StorageAccountInfo instance.
    /// </summary>
    public interface IStorageFactory
    {
        /// <summary>
        /// Creates an instance of an ITableEntity.
        /// </summary>
        /// <returns></returns>
        ITableEntity CreateTableEntity();

        /// <summary>
        /// Creates an ITableEntityProperty instance.
        /// </summary>
        /// <returns></returns>
        ITableEntityProperty CreateTableEntityProperty();

        /// <summary>
        /// Creates a storage provider instance that can be used with this account info.
        /// </summary>
        /// <param name="accountInfo">The account info to provide context.</param>
        /// <returns>An IStorageProvider instance.</returns>
        ITableStorage CreateTableStorage(IStorageAccountInfo accountInfo);

        /// <summary>
        /// Creates an ITableDataContext instance.
        /// </summary>
        /// <param name="accountInfo">The account info.</param>
        /// <returns>An ITableDataContext instance.</returns>
        ITableDataContext CreateDataContext(IStorageAccountInfo accountInfo);

        /// <summary>
        /// Creates a new IStorageAccountInfo based on an account name and an account key.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="accountKey">The account key.</param>
        /// <param name="useHttps">Whether to use HTTPS.</param>
        /// <returns></returns>
        IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps);
    }

    /// <summary>
    /// Provides access to the underlying data context.
    /// </summary>
    public interface ITableDataContext
    {
        /// <summary>
        /// Sends all changes to the Windows Azure storage.
        /// </summary>
        void CommitChangesWithRetries();

        /// <summary>
        /// Sends all changes to the Windows Azure storage.
        /// </summary>
        /// <param name="options">A bitmask that can contains values for customizing the behavior of CommitChanges method.</param>
        void CommitChangesWithRetries(TableDataContextSaveOptions options);

        /// <summary>
        /// Returns all enitities in the table.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="entitySetName">Name of the table.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="nextPartitionKey">The next partition key.</param>
        /// <param name="nextRowKey">The next row key.</param>
        /// <returns>An enumerable of TElement.</returns>
        IEnumerable<TElement> GetEntities<TElement>(string entitySetName, string filter, ref string nextPartitionKey, ref string nextRowKey);

        /// <summary>
        /// Returns all enitities in the table.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="entitySetName">Name of the table.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="maxcount">The maximum number of items to return.</param>
        /// <param name="nextPartitionKey">The next partition key.</param>
        /// <param name="nextRowKey">The next row key.</param>
        /// <returns>An enumerable of TElement.</returns>
        IEnumerable<TElement> GetEntities<TElement>(string entitySetName, string filter, int maxcount, ref string nextPartitionKey, ref string nextRowKey);

        /// <summary>
        /// Returns all enitities in the table.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="entitySetName">Name of the table.</param>
        /// <param name="maxcount">The maximum number of items to return.</param>
        /// <param name="nextPartitionKey">The next partition key.</param>
        /// <param name="nextRowKey">The next row key.</param>
        /// <returns>An enumerable of TElement.</returns>
        IEnumerable<TElement> GetEntities<TElement>(string entitySetName, int maxcount, ref string nextPartitionKey, ref string nextRowKey);

        /// <summary>
        /// Returns all enitities in the table.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="entitySetName">Name of the table.</param>
        /// <param name="nextPartitionKey">The next partition key.</param>
        /// <param name="nextRowKey">The next row key.</param>
        /// <returns>An enumerable of TElement.</returns>
        IEnumerable<TElement> GetEntities<TElement>(string entitySetName, ref string nextPartitionKey, ref string nextRowKey);

        /// <summary>
        /// Executes an uri and returns the enities in the table.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="uri">The URI.</param>
        /// <param name="nextPartitionKey">The next partition key.</param>
        /// <param name="nextRowKey">The next row key.</param>
        /// <returns>An enumerable of TElement.</returns>
        IEnumerable<TElement> ExecuteRaw<TElement>(Uri uri, ref string nextPartitionKey, ref string nextRowKey);

        /// <summary>
        /// Creates a new entity.
        /// </summary>
        /// <param name="entitySetName">Name of the entity set.</param>
        /// <param name="entity">The entity.</param>
        void CreateEntity(string entitySetName, ITableEntity entity);

        /// <summary>
        /// Deletes the entity.
        /// </summary>
        /// <param name="entitySetName">Name of the entity set.</param>
        /// <param name="entity">The entity.</param>
        void DeleteEntity(string entitySetName, ITableEntity entity);

        /// <summary>
        /// Updates the entity.
        /// </summary>
        /// <param name="entitySetName">Name of the entity set.</param>
        /// <param name="entity">The entity.</param>
        void UpdateEntity(string entitySetName, ITableEntity entity);
    }

    /// <summary>
    /// Options that affect the SaveChanges operation.
    /// </summary>
    public enum TableDataContextSaveOptions
    {
        /// <summary>
        /// No option is selected.
        /// </summary>
        None = 0,
        /// <summary>
        /// Batching enabled. 
        /// </summary>
        Batch = 1,
        /// <summary>
        /// Operation will continue, even whwn error occurr.
        /// </summary>
        ContinueOnError = 2,
        /// <summary>
        /// Entities are replaced on update.
        /// </summary>
        ReplaceOnUpdate = 4
    }
}
