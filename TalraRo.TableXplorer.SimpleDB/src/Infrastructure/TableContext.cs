/*
 * Wraps an AmazonSimpleDBClient to read and write the items of a domain as TableEntity objects.
 * The client is created on first use from the account through StorageTableManager.GetClient and
 * then reused, so every public method starts by calling Initialize. Reads page through Select
 * results with a continuation token passed by reference. Writes map entity properties to attribute
 * requests, with single, batch and attribute-level variants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.TableXplorer.Common.Storage;
using Amazon.SimpleDB;

namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    /// <summary>
    /// Data context class for performing query operations against the cloud service.
    /// </summary>
    internal class TableContext
    {
        /// <summary>
        /// The account the client is built from; it is set once in the constructor and is never
        /// null.
        /// </summary>
        private IStorageAccount m_account;

        /// <summary>
        /// Created lazily by Initialize and null until the first operation.
        /// </summary>
        private AmazonSimpleDBClient m_client;

        public TableContext(IStorageAccount acc)
        {
            if (acc == null)
            {
                throw new ArgumentNullException("acc");
            }

            m_account = acc;
        }

        private void Initialize()
        {
            if (m_client == null)
            {
                m_client = StorageTableManager.GetClient(m_account);
            }
        }

        /// <summary>
        /// A non-empty query is sent as given, and select and maxcount are then ignored. nextToken
        /// is read as the page to continue from and is overwritten with the response's token, which
        /// is null once no pages remain.
        /// </summary>
        public IEnumerable<TableEntity> GetEntities(string entitySetName, string query, string[] select, int? maxcount, ref string nextToken)
        {
            Initialize();

            if (string.IsNullOrEmpty(query))
            {
                // Backticks in the domain name are doubled to escape them inside the quoted name.
                // For example, domain a`b with no select list and maxcount 100 gives select * from
                // `a``b` limit 100.
                query = string.Format("select {0} from `{1}`", select != null && select.Length > 0 ? string.Join(",", select) : "*", (entitySetName ?? string.Empty).Replace("`", "``"));

                // A null maxcount compares as false, so no limit clause is added.
                if (maxcount > 0)
                {
                    query = string.Format("{0} limit {1}", query, maxcount);
                }
            }

            // ConsistentRead false asks for an eventually consistent read, so recent writes may
            // not appear yet.
            var r = m_client.Select(new Amazon.SimpleDB.Model.SelectRequest
            {
                NextToken = nextToken,
                ConsistentRead = false,
                SelectExpression = query
            });

            nextToken = r.NextToken;

            // The request has already run, but the projection to entities runs each time the
            // result is enumerated.
            return r.Items.Select(x =>
            {
                var entity = new TableEntity(x.Name);

                if (x.Attributes != null)
                {
                    // Attributes are sorted by name, so a multi-valued attribute yields several
                    // properties with the same name next to each other.
                    foreach (var y in x.Attributes.OrderBy(a => a.Name))
                    {
                        entity.Properties.Add(new TableEntityProperty
                        {
                            Name = y.Name,
                            Value = y.Value
                        });
                    }
                }

                return entity;
            });
        }

        /// <summary>
        /// Sends every entity in one batch put request. Each property becomes an attribute, and
        /// replace decides whether its value overwrites existing values of that name or is added
        /// beside them.
        /// </summary>
        public void InsertBatch(string entitySetName, IEnumerable<TableEntity> entities, bool replace = true)
        {
            Initialize();

            var r = new Amazon.SimpleDB.Model.BatchPutAttributesRequest
            {
                DomainName = entitySetName,
            };

            foreach (var e in entities)
            {
                var item = new Amazon.SimpleDB.Model.ReplaceableItem
                {
                    Name = e.ItemName
                };

                item.Attributes.AddRange(from x in e.Properties
                                         select new Amazon.SimpleDB.Model.ReplaceableAttribute
                                         {
                                             Replace = replace,
                                             Name = x.Name,
                                             Value = x.Value
                                         });

                r.Items.Add(item);
            }

            m_client.BatchPutAttributes(r);
        }

        public void UpdateAttributes(string entitySetName, string itemName, List<TableEntityProperty> props)
        {
            Initialize();

            // Replace true makes each value overwrite all existing values of that attribute on the
            // item.
            m_client.PutAttributes(new Amazon.SimpleDB.Model.PutAttributesRequest
            {
                DomainName = entitySetName,
                ItemName = itemName,
                Attributes = new List<Amazon.SimpleDB.Model.ReplaceableAttribute>(from x in props
                                                                                  select new Amazon.SimpleDB.Model.ReplaceableAttribute
                                                                                  {
                                                                                      Name = x.Name,
                                                                                      Value = x.Value,
                                                                                      Replace = true
                                                                                  })
            });
        }

        public void DeleteAttributes(string entitySetName, string itemName, List<TableEntityProperty> props)
        {
            Initialize();

            // Only names are sent, so each listed attribute is removed together with all its
            // values.
            m_client.DeleteAttributes(new Amazon.SimpleDB.Model.DeleteAttributesRequest
            {
                DomainName = entitySetName,
                ItemName = itemName,
                Attributes = new List<Amazon.SimpleDB.Model.Attribute>(from x in props
                                                                       select new Amazon.SimpleDB.Model.Attribute
                                                                       {
                                                                           Name = x.Name
                                                                       })
            });
        }

        /// <summary>
        /// Removed properties are deleted before current ones are written, so a name present in
        /// both lists ends up holding the new value. Either step is skipped when its list is empty.
        /// </summary>
        public void UpdateEntity(string entitySetName, TableEntity entity)
        {
            Initialize();
            
            var rem = entity.RemovedProperties;

            if (rem.Count > 0)
            {
                DeleteAttributes(entitySetName, entity.ItemName, rem);
            }
            
            var props = entity.Properties;

            if (props.Count > 0)
            {
                UpdateAttributes(entitySetName, entity.ItemName, props);
            }
        }

        public void InsertEntity(string entitySetName, TableEntity entity)
        {
            Initialize();

            // Replace is left at its default of false, so for an existing item the values are
            // added beside what is already stored rather than overwriting it.
            var r = new Amazon.SimpleDB.Model.PutAttributesRequest
            {
                DomainName = entitySetName,
                ItemName = entity.ItemName,
                Attributes = new List<Amazon.SimpleDB.Model.ReplaceableAttribute>(from x in entity.Properties
                                                                                  select new Amazon.SimpleDB.Model.ReplaceableAttribute
                                                                                  {
                                                                                      Name = x.Name,
                                                                                      Value = x.Value
                                                                                  })
            };

            m_client.PutAttributes(r);
        }

        public void DeleteBatch(string entitySetName, IEnumerable<TableEntity> entities)
        {
            Initialize();

            // Items carry only names, so each listed item is deleted as a whole.
            var r = new Amazon.SimpleDB.Model.BatchDeleteAttributesRequest
            {
                DomainName = entitySetName,
                Items = new List<Amazon.SimpleDB.Model.DeletableItem>(from x in entities
                                                                      select new Amazon.SimpleDB.Model.DeletableItem
                                                                      {
                                                                          Name = x.ItemName
                                                                      })
            };

            m_client.BatchDeleteAttributes(r);
        }

        public void DeleteEntity(string entitySetName, TableEntity entity)
        {
            Initialize();

            // With no attributes listed, the whole item is deleted.
            var r = new Amazon.SimpleDB.Model.DeleteAttributesRequest
            {
                DomainName = entitySetName,
                ItemName = entity.ItemName
            };

            m_client.DeleteAttributes(r);
        }
    }
}
