using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// Reads rows from SQL Server (a table or view, or a query) and inserts them as entities: the
    /// chosen columns give the partition and row keys and the properties, typed by their SQL types.
    /// </summary>
    internal class SqlImportController
    {
        private const int PreviewCount = 100;
        private const int BatchSize = 100;

        public SqlImportController(IStorageAccount account, string table)
        {
            Model = new SqlImportModel(account, table);
        }

        public SqlImportModel Model { get; private set; }

        public static string[] GetColumns(SqlConnectionProperties connectionProperties, string query, SqlImportSourceType queryType)
        {
            using (var connection = new SqlConnection(connectionProperties.ToString()))
            using (var command = new SqlCommand(GetCommandText(query, queryType), connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
                {
                    return Enumerable.Range(0, reader.FieldCount).Select(i => string.Format("[{0}]", reader.GetName(i))).ToArray();
                }
            }
        }

        public static string[] GetTables(SqlConnectionProperties connectionProperties)
        {
            using (var connection = new SqlConnection(connectionProperties.ToString()))
            using (var command = new SqlCommand(@"SELECT * FROM (SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES 
                        UNION SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS) AS X ORDER BY 1, 2", connection))
            {
                connection.Open();
                var tables = new List<string>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        tables.Add(string.Format("[{0}].[{1}]", reader["TABLE_SCHEMA"], reader["TABLE_NAME"]));
                    }
                }
                return tables.ToArray();
            }
        }

        public static string[] GetDatabases(SqlConnectionProperties connectionProperties)
        {
            using (var connection = new SqlConnection(connectionProperties.ToString()))
            using (var command = new SqlCommand("SELECT * FROM sysdatabases WHERE name <> 'master'", connection))
            {
                connection.Open();
                var databases = new List<string>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        databases.Add(reader["name"].ToString());
                    }
                }
                return databases.ToArray();
            }
        }

        private static string GetCommandText(string query, SqlImportSourceType queryType)
        {
            return queryType == SqlImportSourceType.TableView ? string.Format("SELECT * FROM {0}", query) : query;
        }

        /// <summary>
        /// Reads the rows one by one as entities; a row whose keys are empty is skipped.
        /// </summary>
        private static IEnumerable<TableEntity> ReadEntities(SqlConnectionProperties connectionProperties, string query, SqlImportSourceType queryType,
            string partitionKey, string rowKey, List<string> properties, Action<int, string> callback)
        {
            callback(0, Resources.EstablishingConnection);
            using (var connection = new SqlConnection(connectionProperties.ToString()))
            using (var command = new SqlCommand(GetCommandText(query, queryType), connection))
            {
                connection.Open();
                callback(0, Resources.ExecutingQuery);
                using (var reader = command.ExecuteReader())
                {
                    string pk = partitionKey.Trim('[', ']');
                    string rk = rowKey.Trim('[', ']');
                    var names = properties.Select(x => x.Trim('[', ']')).Where(x => x.Length > 0).ToList();
                    while (reader.Read())
                    {
                        var entity = new TableEntity(Convert.ToString(reader[pk], CultureInfo.InvariantCulture), Convert.ToString(reader[rk], CultureInfo.InvariantCulture));
                        if (string.IsNullOrEmpty(entity.PartitionKey) || string.IsNullOrEmpty(entity.RowKey))
                        {
                            continue;
                        }
                        foreach (var name in names)
                        {
                            int ordinal = reader.GetOrdinal(name);
                            if (!reader.IsDBNull(ordinal))
                            {
                                entity.AddProperty(ToProperty(name, reader.GetValue(ordinal)));
                            }
                        }
                        yield return entity;
                    }
                }
            }
        }

        /// <summary>
        /// SQL values map to the closest table type; other types are written as text.
        /// </summary>
        private static TableEntityProperty ToProperty(string name, object value)
        {
            var property = new TableEntityProperty(name) { Value = value };
            if (value is bool) property.Type = EntityPropertyType.Boolean;
            else if (value is byte || value is short || value is int) { property.Type = EntityPropertyType.Int32; property.Value = Convert.ToInt32(value); }
            else if (value is long) property.Type = EntityPropertyType.Int64;
            else if (value is float || value is double || value is decimal) { property.Type = EntityPropertyType.Double; property.Value = Convert.ToDouble(value); }
            else if (value is DateTime) property.Type = EntityPropertyType.DateTime;
            else if (value is DateTimeOffset) { property.Type = EntityPropertyType.DateTime; property.Value = ((DateTimeOffset)value).UtcDateTime; }
            else if (value is Guid) property.Type = EntityPropertyType.Guid;
            else if (value is byte[]) property.Type = EntityPropertyType.Binary;
            else { property.Type = EntityPropertyType.String; property.Value = Convert.ToString(value, CultureInfo.InvariantCulture); }
            return property;
        }

        public List<TableEntity> ReadPreviewData(SqlConnectionProperties connectionProperties, string query, SqlImportSourceType queryType,
            string partitionKey, string rowKey, List<string> properties, CancellationToken token, Action<int, string> callback)
        {
            var entities = new List<TableEntity>();
            foreach (var entity in ReadEntities(connectionProperties, query, queryType, partitionKey, rowKey, properties, callback))
            {
                token.ThrowIfCancellationRequested();
                entities.Add(entity);
                if (entities.Count >= PreviewCount)
                {
                    break;
                }
            }
            return entities;
        }

        /// <summary>
        /// Imports in batches of one partition key (insert or merge); a failed batch is logged and
        /// the import goes on. Returns the number of entities written.
        /// </summary>
        public long ReadAndImportData(IStorageAccount account, string tableName, SqlConnectionProperties connectionProperties, string query, SqlImportSourceType queryType,
            string partitionKey, string rowKey, List<string> properties, bool clearExistingData, bool useMultipleThreads,
            CancellationToken token, Action<string> logCallback, Action<int, string> progressCallback)
        {
            if (clearExistingData)
            {
                progressCallback(0, Resources.DeletingExistingData);
                ImportController.DeleteExistingData(account, tableName, token, progressCallback);
            }

            long written = 0;
            var pending = new List<TableEntity>();
            var options = new ParallelOptions { MaxDegreeOfParallelism = useMultipleThreads ? Environment.ProcessorCount : 1, CancellationToken = token };
            Action flush = () =>
            {
                var batches = pending.GroupBy(x => x.PartitionKey, StringComparer.Ordinal)
                    .SelectMany(g => g.Select((e, i) => new { e, i }).GroupBy(x => x.i / BatchSize, x => x.e))
                    .Select(g => g.ToList())
                    .ToList();
                Parallel.ForEach(batches, options, batch =>
                {
                    try
                    {
                        new TableContext(account).InsertBatch(tableName, batch);
                        Interlocked.Add(ref written, batch.Count);
                    }
                    catch (Exception exc)
                    {
                        logCallback(string.Format(CultureInfo.CurrentCulture, "{0} ({1}, {2} entities): {3}", batch[0].PartitionKey, batch[0].RowKey, batch.Count, exc.GetExceptionMessage()));
                    }
                });
                pending.Clear();
                progressCallback(-1, string.Format(Resources.ImportingDataRows, written));
            };

            foreach (var entity in ReadEntities(connectionProperties, query, queryType, partitionKey, rowKey, properties, progressCallback))
            {
                token.ThrowIfCancellationRequested();
                pending.Add(entity);
                if (pending.Count >= BatchSize * 10)
                {
                    flush();
                }
            }
            flush();
            progressCallback(100, Resources.Finishing);
            return written;
        }
    }
}
