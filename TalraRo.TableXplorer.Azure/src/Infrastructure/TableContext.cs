/*
 * Wraps a storage account in a lazily built table client and converts the app's TableEntity
 * objects to and from the storage library's DynamicTableEntity. Every public data method first
 * calls Initialize. Initialize builds the client once from shared-access, development or key
 * credentials, then sets the location mode and payload format. Reads go through a private
 * segmented query that takes and returns continuation keys by ref, so callers page by passing the
 * returned keys back in. Writes copy keys and properties into DynamicTableEntity objects and
 * execute single or batch operations. Each request and response is logged through a fresh
 * OperationContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Common.Logging;
using TalraRo.TableXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using Microsoft.WindowsAzure.Storage.Table;

namespace TalraRo.TableXplorer.Azure.Infrastructure
{
    class TableContext
    {
        private IStorageAccount m_account;
        /// <summary>
        /// Null until the first Initialize call, then reused by every later operation.
        /// </summary>
        private CloudTableClient m_client;

        public TableContext(IStorageAccount acc)
        {
            if (acc == null)
            {
                throw new ArgumentNullException("acc");
            }
            m_account = acc;
        }

        /// <summary>
        /// Each call makes a new context whose handlers log every outgoing request and incoming
        /// response of the operation it is passed to.
        /// </summary>
        public static OperationContext GetOperationContext()
        {
            var context = new OperationContext();
            context.SendingRequest += (_, e) => Log.LogRequest(e.Request);
            context.ResponseReceived += (_, e) => Log.LogResponse(e.Response);
            return context;
        }

        private void Initialize()
        {
            // The null check makes the setup run once per instance, so the credential and option
            // choices below are fixed after the first call.
            if (m_client == null)
            {
                if (AccountHelper.IsSharedAccess(m_account))
                {
                    // The stored shared-access URI is split in two: its scheme and authority
                    // become the service endpoint, and its query string becomes the credentials,
                    // so any path in the URI is dropped.
                    var uri = new Uri(((StorageAccountInfo)m_account.AccountInfo).SharedAccessUri);
                    m_client = new CloudTableClient(new Uri(uri.GetLeftPart(UriPartial.Authority)),
                        new StorageCredentials(uri.Query));
                }
                else
                {
                    // Development storage uses the library's built-in development account; every
                    // other keyed account gets its client from
                    // StorageTableManager.CreateKeyClient.
                    m_client = m_account.Type == StorageAccountType.WindowsAzureDevStorage ?
                            CloudStorageAccount.DevelopmentStorageAccount.CreateCloudTableClient() :
                            StorageTableManager.CreateKeyClient(m_account.AccountInfo);
                }

                // Location mode is set only for keyed accounts; shared-access clients keep the
                // library default.
                if (!AccountHelper.IsSharedAccess(m_account))
                {
                    // True only when the info is one of these two types and its flag is set; any
                    // other info type counts as primary.
                    var secondary = ((m_account.AccountInfo is StorageAccountInfo &&
                                     ((StorageAccountInfo)m_account.AccountInfo).UseSecondaryEndpoint) ||
                                     (m_account.AccountInfo is DevStorageAccountInfo &&
                                      ((DevStorageAccountInfo)m_account.AccountInfo).UseSecondaryEndpoint));
                    // SecondaryOnly sends every request to the secondary endpoint; otherwise the
                    // primary is tried first and the secondary is the fallback.
                    m_client.DefaultRequestOptions.LocationMode = secondary ? LocationMode.SecondaryOnly : LocationMode.PrimaryThenSecondary;
                }

                // JSON with full metadata: the service sends every property's type, so edits and
                // exports keep them.
                m_client.DefaultRequestOptions.PayloadFormat = TablePayloadFormat.JsonFullMetadata;
            }
        }

        /// <summary>
        /// Returns one page of rows as TableEntity objects. The ref keys carry the page start in
        /// and the next page's start out, both null after the last page. filter is raw OData filter
        /// text, and select limits the returned columns.
        /// </summary>
        public IList<TableEntity> GetEntities(string entitySetName, string filter, string[] select, int? topRows, ref string nextPartitionKey, ref string nextRowKey)
        {
            Initialize();

            var reference = m_client.GetTableReference(entitySetName);

            var query = new TableQuery();

            if (!string.IsNullOrEmpty(filter))
            {
                query.FilterString = filter;
            }

            // A null topRows compares false here, so null, zero and negative values all leave the
            // service's default page size.
            if (topRows > 0)
            {
                query.TakeCount = topRows;
            }

            if (select != null && select.Length > 0)
            {
                query.SelectColumns = select.ToList();
            }

            var entities = new List<TableEntity>();

            // A null result set counts as empty, and each row's timestamp is converted from UTC to
            // local time.
            entities.AddRange((this.GetEntities(reference, query, ref nextPartitionKey, ref nextRowKey) ?? Enumerable.Empty<DynamicTableEntity>())
                .Select(x =>
                {
                    var entity = new TableEntity(x.PartitionKey, x.RowKey)
                    {
                        ETag = x.ETag,
                        Timestamp = x.Timestamp.UtcDateTime.ToLocalTime()
                    };
                    if (x.Properties != null)
                    {
                        foreach (var kvp in x.Properties)
                        {
                            entity.AddProperty(new TableEntityProperty(kvp.Key)
                            {
                                Type = (EntityPropertyType)Enum.Parse(typeof(EntityPropertyType), kvp.Value.PropertyType.ToString()),
                                Value = kvp.Value.PropertyAsObject
                            });
                        }
                    }
                    return entity;
                }));            

            return entities;
        }

        /// <summary>
        /// Upserts every entity in one batch with InsertOrMerge, so an existing row keeps
        /// properties not sent here. The table service accepts a batch only when all its entities
        /// share one partition key.
        /// </summary>
        public void InsertBatch(string entitySetName, IEnumerable<TableEntity> entities)
        {
            Initialize();

            var reference = m_client.GetTableReference(entitySetName);

            var batch = new TableBatchOperation();
            foreach (TableEntity entity in entities)
            {
                var dte = new DynamicTableEntity
                {
                    PartitionKey = entity.PartitionKey,
                    RowKey = entity.RowKey
                };
                // Properties stay null for an entity with no properties, so no empty dictionary is
                // sent.
                if (entity.Properties.Count > 0)
                {
                    dte.Properties = new Dictionary<string, EntityProperty>(StringComparer.CurrentCulture);
                    foreach (var property in entity.GetProperties())
                    {
                        // The storage type is chosen from the runtime type of the value; the
                        // property's own Type field is not consulted.
                        dte.Properties[property.Name] = EntityProperty.CreateEntityPropertyFromObject(property.Value);
                    }
                }
                batch.InsertOrMerge(dte);
            }

            // Submit the operation to the table service.
            reference.ExecuteBatch(batch, null, GetOperationContext());
        }

        /// <summary>
        /// Builds an exact-match filter on both keys and asks for one row. Returns null when
        /// nothing matches, and the continuation keys are discarded.
        /// </summary>
        public TableEntity GetEntity(string entitySetName, string partitionKey, string rowKey)
        {
            Initialize();

            string nextPartitionKey = null;
            string nextRowKey = null;

            return GetEntities(entitySetName,
                string.Format("PartitionKey eq '{0}' and RowKey eq '{1}'", EscapeFilterValue(partitionKey), EscapeFilterValue(rowKey)),
                null,
                1,
                ref nextPartitionKey, ref nextRowKey)
                    .FirstOrDefault();
        }

        private static string EscapeFilterValue(string value)
        {
            // OData string literals double a single quote, so a'b becomes a''b inside the filter.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// With overwrite set, the ETag is left unset and InsertOrReplace creates or replaces the
        /// row unconditionally. Without it, Replace sends the entity's ETag, so the service rejects
        /// the call if the row changed since it was read. Either way the entity receives the
        /// returned ETag.
        /// </summary>
        public void UpdateEntity(string entitySetName, TableEntity entity, bool overwrite)
        {
            Initialize();

            var reference = m_client.GetTableReference(entitySetName);

            var dte = new DynamicTableEntity
                          {
                              PartitionKey = entity.PartitionKey,
                              RowKey = entity.RowKey,
                          };
            if (!overwrite)
            {
                dte.ETag = entity.ETag;
            }
            if (entity.Properties.Count > 0)
            {
                dte.Properties = new Dictionary<string, EntityProperty>(StringComparer.CurrentCulture);
                foreach (var property in entity.GetProperties())
                {
                    dte.Properties[property.Name] = EntityProperty.CreateEntityPropertyFromObject(property.Value);
                }
            }

            var operation = overwrite ? TableOperation.InsertOrReplace(dte) : TableOperation.Replace(dte);
            var result = reference.Execute(operation, null, GetOperationContext());

            entity.ETag = result.Etag;
            // The timestamp comes from the local clock, not from the service.
            entity.Timestamp = DateTime.Now;
        }

        public void InsertEntity(string entitySetName, TableEntity entity)
        {
            Initialize();

            var reference = m_client.GetTableReference(entitySetName);

           var dte = new DynamicTableEntity
                          {
                              PartitionKey = entity.PartitionKey,
                              RowKey = entity.RowKey,
                          };

            if (entity.Properties.Count > 0)
            {
                dte.Properties = new Dictionary<string, EntityProperty>(StringComparer.CurrentCulture);
                foreach (var property in entity.GetProperties())
                {
                    dte.Properties[property.Name] = EntityProperty.CreateEntityPropertyFromObject(property.Value);
                }
            }

            // A plain Insert fails when a row with the same keys already exists; false asks the
            // service not to echo the entity back.
            var operation = TableOperation.Insert(dte, false);
            var result = reference.Execute(operation, null, GetOperationContext());
            entity.ETag = result.Etag;
            entity.Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Deletes every listed entity in one batch, matching on keys only, so the rows are removed
        /// whatever their current contents.
        /// </summary>
        public void DeleteBatch(string entitySetName, IEnumerable<TableEntity> entities)
        {
            Initialize();

            var reference = m_client.GetTableReference(entitySetName);
            var batch = new TableBatchOperation();
            foreach (var entity in entities)
            {
                batch.Delete(new DynamicTableEntity()
                {
                    ETag = "*", // No optimistic concurrency
                    PartitionKey = entity.PartitionKey,
                    RowKey = entity.RowKey
                });
            }

            // Submit the operation to the table service.
            reference.ExecuteBatch(batch, null, GetOperationContext());
        }

        /// <summary>
        /// The default ETag "*" deletes unconditionally; passing the entity's ETag makes the delete
        /// fail if the row changed since it was read.
        /// </summary>
        public void DeleteEntity(string entitySetName, TableEntity entity, string eTag = "*")
        {
            Initialize();

            var reference = m_client.GetTableReference(entitySetName);
            var operation = TableOperation.Delete(new DynamicTableEntity()
                                                      {
                                                          ETag = eTag,
                                                          PartitionKey = entity.PartitionKey,
                                                          RowKey = entity.RowKey
                                                      });

            reference.Execute(operation, null, GetOperationContext());            
        }

        /// <summary>
        /// Runs one segment of the query starting at the given keys, where null keys mean the
        /// start. The keys are then overwritten with the next segment's start, or null when no
        /// continuation token comes back.
        /// </summary>
        private IEnumerable<DynamicTableEntity> GetEntities(CloudTable table, TableQuery query, ref string nextPartitionKey, ref string nextRowKey)
        {
            // Use continuation tokens instead for a more robust query going forward, the default resultset limit is 1000
            // http://blogs.msdn.com/b/windowsazurestorage/archive/2010/11/06/how-to-get-most-out-of-windows-azure-tables.aspx
            var token = new TableContinuationToken()
                            {
                                NextPartitionKey = nextPartitionKey,
                                NextRowKey = nextRowKey
                            };

            TableQuerySegment<DynamicTableEntity> querySegment = null;
            {
                querySegment = table.ExecuteQuerySegmented(query, token, null, GetOperationContext());
            }

            nextPartitionKey = (querySegment != null && querySegment.ContinuationToken != null) ? querySegment.ContinuationToken.NextPartitionKey : null;
            nextRowKey = (querySegment != null && querySegment.ContinuationToken != null) ? querySegment.ContinuationToken.NextRowKey : null;

            return querySegment.Results;
        }
    }
}
