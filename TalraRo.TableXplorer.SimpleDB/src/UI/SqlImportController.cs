/*
 * Copies rows from a SQL query, table or view into a storage table, and offers helpers that list
 * databases, tables, views and column names for choosing the source. Each static helper opens its
 * own short-lived connection. ReadAndImportData can first empty the target table, then runs a
 * producer task that turns SQL rows into TableEntity objects on a bounded BlockingCollection.
 * Parallel.For workers take those entities under a shared lock in groups of BatchSize and write
 * each group. When a group call throws, the group falls back to per-entity calls. ReadPreviewData
 * reads at most PreviewCount rows on the calling thread, without writing anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Base.Model;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    class SqlImportController
    {
        /// <summary>
        /// Number of entities sent to the table in one batch call, and the number a worker collects
        /// before it releases the lock and writes.
        /// </summary>
        private const Int32 BatchSize = 25;
        /// <summary>
        /// Maximum number of kept rows returned by ReadPreviewData; a tenth of it (10) is the
        /// interval between its progress reports.
        /// </summary>
        private const Int32 PreviewCount = 100;

        /// <summary>
        /// Built once in the constructor from the account and table name passed in.
        /// </summary>
        public SqlImportModel Model { get; private set; }

        public SqlImportController(IStorageAccount account, String table)
        {
            this.Model = new SqlImportModel(account, table);
        }

        /// <summary>
        /// Uses CommandBehavior.SchemaOnly, so only the result metadata is read and no rows are
        /// returned. Each name is wrapped in brackets, e.g. column Price becomes "[Price]". The
        /// import and preview methods strip the brackets again before looking up columns.
        /// </summary>
        public static String[] GetColumns(SqlConnectionProperties connectionProperties, String query, SqlImportSourceType queryType)
        {
            using (var connection = new SqlConnection(connectionProperties.ToString()))
            {
                connection.Open();

                try
                {
                    using (var command = new SqlCommand())
                    {
                        command.Connection = connection;

                        // Query runs the text as given, while TableView treats the text as an
                        // object name and selects every column from it. Any other enum value
                        // leaves CommandText unset.
                        switch (queryType)
                        {
                            case SqlImportSourceType.Query:
                                command.CommandText = query;
                                break;
                            case SqlImportSourceType.TableView:
                                command.CommandText = String.Format("SELECT * FROM {0}", query);
                                break;
                        }

                        var columns = new List<String>();

                        using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SchemaOnly))
                        {
                            for (Int32 i = 0; i < reader.FieldCount; i++)
                            {
                                columns.Add(String.Format("[{0}]", reader.GetName(i)));
                            }
                        }

                        return columns.ToArray();
                    }
                }
                finally
                {
                    // Runs whether or not the command throws; the using block then disposes the
                    // connection as well.
                    connection.Close();
                }
            }
        }

        public static String[] GetTables(SqlConnectionProperties connectionProperties)
        {
            using (var connection = new SqlConnection(connectionProperties.ToString()))
            {
                connection.Open();

                try
                {
                    var tables = new List<String>();

                    using (var command = new SqlCommand())
                    {
                        command.Connection = connection;
                        // UNION removes duplicate schema/name pairs, so a name listed in both
                        // catalogs appears once; ORDER BY 1, 2 sorts by schema, then by name.
                        command.CommandText = @"SELECT * FROM (SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES 
                        UNION SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS) AS X ORDER BY 1, 2";

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A schema "sales" and table "Orders" give "[sales].[Orders]",
                                // which can be passed straight back as a TableView source.
                                tables.Add(String.Format("[{0}].[{1}]", reader["TABLE_SCHEMA"], reader["TABLE_NAME"]));
                            }
                        }
                    }

                    return tables.ToArray();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        public static String[] GetDatabases(SqlConnectionProperties connectionProperties)
        {
            using (var connection = new SqlConnection(connectionProperties.ToString()))
            {
                connection.Open();

                try
                {
                    var databases = new List<String>();

                    // Reads the sysdatabases catalog and leaves out master; names come back in
                    // whatever order the server returns them.
                    using (var command = new SqlCommand("SELECT * FROM sysdatabases WHERE name <> 'master'", connection))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                databases.Add(reader["name"].ToString());
                            }
                        }
                    }

                    return databases.ToArray();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Tries a single batch delete first. If that call throws, it deletes each entity
        /// separately in parallel. The result is the full count on batch success, otherwise only
        /// the individual successes. For example, 25 entities with 2 failures return 23 and log two
        /// lines.
        /// </summary>
        private Int64 DeleteBatch(IStorageAccount account, String tableName, List<TableEntity> entities, CancellationToken token, Action<String> logCallback)
        {
            try
            {
                new TableContext(account).DeleteBatch(tableName, entities);
                return entities.Count;
            }
            catch (Exception)
            {
                Int64 rows = 0;

                // The token stops the scheduling of remaining entities; on cancellation
                // Parallel.ForEach throws OperationCanceledException instead of returning a count.
                Parallel.ForEach(entities, new ParallelOptions
                {
                    CancellationToken = token,
                    MaxDegreeOfParallelism = Environment.ProcessorCount
                }, entity =>
                    {
                        try
                        {
                            new TableContext(account).DeleteEntity(tableName, entity);
                            // The lambdas run concurrently, so the shared counter must be updated
                            // atomically.
                            Interlocked.Increment(ref rows);
                        }
                        catch (System.Exception)
                        {
                            logCallback(String.Format(Error.FailedToDeleteRow, entity.ItemName));
                        }
                    });

                return rows;
            }
        }

        /// <summary>
        /// Same fallback scheme as DeleteBatch, but it inserts instead. A batch success counts
        /// every entity, while the per-entity path counts only the inserts that did not throw.
        /// </summary>
        private Int64 InsertBatch(IStorageAccount account, String tableName, List<TableEntity> entities, CancellationToken token, Action<String> logCallback)
        {
            try
            {
                new TableContext(account).InsertBatch(tableName, entities, true);
                return entities.Count;
            }
            catch (Exception)
            {
                Int64 rows = 0;

                Parallel.ForEach(entities, new ParallelOptions
                {
                    CancellationToken = token,
                    MaxDegreeOfParallelism = Environment.ProcessorCount
                }, entity =>
                    {
                        try
                        {
                            new TableContext(account).InsertEntity(tableName, entity);
                            Interlocked.Increment(ref rows);
                        }
                        catch (System.Exception)
                        {
                            logCallback(String.Format(Error.FailedToImportRow, entity.ItemName));
                        }
                    });

                return rows;
            }
        }

        /// <summary>
        /// Empties the table with one producer task that pages through the existing entities and
        /// one or more workers that delete them in batches. It returns true unless cancellation was
        /// requested by the time the workers finish.
        /// </summary>
        private Boolean DeleteExistingData(IStorageAccount account, String tableName, Boolean useMultipleThreads, CancellationToken token, Func<Boolean> cancelCallback, Action<String> logCallback, Action<Int32, String> progressCallback)
        {
            // A capacity of 1024 bounds memory: the producer blocks in Add while 1024 entities are
            // waiting to be taken.
            var source = new BlockingCollection<TableEntity>(1024);
            Task.Factory.StartNew(() =>
            {
                // A null token starts at the first page; GetEntities updates it by ref, and the
                // loop ends when it comes back null.
                String continueToken = null;

                // Every exit path calls CompleteAdding, because that is what makes a worker's Take
                // throw InvalidOperationException once the queue drains. Without it, the workers
                // would wait forever for more entities.
                try
                {
                    do
                    {
                        // Checked once per page, so cancellation takes effect between pages rather
                        // than in the middle of one.
                        if (token.IsCancellationRequested)
                        {
                            source.CompleteAdding();
                            return;
                        }

                        foreach (var entity in new TableContext(account).GetEntities(tableName, null, ItemProperty.ItemName, null, ref continueToken))
                        {
                            source.Add(entity, token);
                        }
                    } while (continueToken != null);

                    source.CompleteAdding();
                }
                catch (OperationCanceledException)
                {
                    source.CompleteAdding();
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and ends production; entities already queued are
                    // still deleted by the workers.
                    logCallback(ex.ToString());
                    source.CompleteAdding();
                }
            }, token);

            Int64 totalRows = 0;
            object lockObj = new object();

            // With multiple threads there is one worker per processor, e.g. 8 on an eight-core
            // machine; otherwise a single worker drains the queue.
            Parallel.For(0, useMultipleThreads ? Environment.ProcessorCount : 1, new ParallelOptions
            {
                CancellationToken = token,
                MaxDegreeOfParallelism = useMultipleThreads ? Environment.ProcessorCount : 1
            },
            (_, state) =>
            {
                // Per-worker batch buffer, cleared and reused after each write.
                var entities = new List<TableEntity>(32);

                while (true)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Only one worker at a time fills its batch, so each batch holds consecutive
                    // entities and idle workers wait here. The lock is released before the table
                    // call, so the next worker can fill its batch while this one writes.
                    Monitor.Enter(lockObj);
                    Boolean held = true;

                    while (true)
                    {
                        try
                        {
                            // Take blocks until an entity arrives. It throws
                            // InvalidOperationException when the collection is completed and
                            // empty, and OperationCanceledException when the token is cancelled.
                            entities.Add(source.Take(token));

                            // With 60 entities, worker A writes items 1–25 and worker B writes
                            // 26–50. After the producer completes, worker C takes 51–60, hits
                            // InvalidOperationException and flushes those 10.
                            if (entities.Count >= BatchSize)
                            {
                                Monitor.Exit(lockObj);
                                held = false;
                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }

                                // Interlocked.Add returns the running total across all workers,
                                // which feeds the progress text.
                                Int64 rows = Interlocked.Add(ref totalRows, DeleteBatch(account, tableName, entities, token, logCallback));
                                progressCallback(0, String.Format(Resources.DeletingExistingDataRows, rows));

                                entities.Clear();
                                // Leaves the inner loop so the outer loop can check cancellation
                                // and take the lock again for the next batch.
                                break;
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            // The lock is still held at this point, because Take is only called
                            // while holding it.
                            Monitor.Exit(lockObj);

                            if (token.IsCancellationRequested)
                            {
                                return;
                            }

                            // Writes the final partial batch left once the queue is exhausted.
                            if (entities.Count > 0)
                            {
                                Int64 rows = Interlocked.Add(ref totalRows, DeleteBatch(account, tableName, entities, token, logCallback));
                                progressCallback(0, String.Format(Resources.DeletingExistingDataRows, rows));
                            }
                            return;
                        }
                        catch (Exception)
                        {
                            // A cancelled Take lands here while the lock is held, and the partial
                            // batch is dropped. The held flag avoids releasing a lock that was
                            // already released before the batch call.
                            if (held)
                            {
                                Monitor.Exit(lockObj);
                            }
                            return;
                        }
                    }
                }
            });

            return !token.IsCancellationRequested;
        }

        public Int64 ReadAndImportData(IStorageAccount account, String tableName, SqlConnectionProperties connectionProperties, String query, SqlImportSourceType queryType, String itemName, List<String> properties, Boolean clearExistingData, Boolean useMultipleThreads, CancellationToken token, Action<Int32, String> progressCallback, Action<String> logCallback)
        {
            if (clearExistingData)
            {
                progressCallback(0, Resources.DeletingExistingData);
                // DeleteExistingData returns false only when cancellation was requested, so the
                // following throw ends the call.
                if (!this.DeleteExistingData(account, tableName, useMultipleThreads, token, () => token.IsCancellationRequested, logCallback, progressCallback))
                {
                    token.ThrowIfCancellationRequested();
                    return -1;
                }
            }

            // Also honours a cancellation that arrived before the import starts when no clearing
            // was requested.
            token.ThrowIfCancellationRequested();

            // Bounded like the delete queue: the SQL reader pauses once 1024 entities are waiting
            // to be written.
            var source = new BlockingCollection<TableEntity>(1024);
            Task.Factory.StartNew(() =>
            {
                progressCallback(0, Resources.EstablishingConnection);

                try
                {
                    try
                    {
                        using (var connection = new SqlConnection(connectionProperties.ToString()))
                        {
                            connection.Open();

                            try
                            {
                                progressCallback(0, Resources.ExecutingQuery);

                                using (var command = new SqlCommand())
                                {
                                    command.Connection = connection;
                                    command.CommandText = queryType == SqlImportSourceType.TableView ? String.Format("SELECT * FROM {0}", query) : query;

                                    using (var reader = command.ExecuteReader())
                                    {
                                        progressCallback(0, Resources.ImportingData);

                                        while (reader.Read())
                                        {
                                            var entity = new TableEntity();

                                            // The item name may arrive bracketed from GetColumns,
                                            // so the brackets are trimmed before lookup, e.g.
                                            // "[Id]" becomes "Id". A NULL key yields DBNull, whose
                                            // ToString is empty.
                                            entity.ItemName = (reader[itemName.Trim(new char[] { '[', ']' })] ?? DBNull.Value).ToString();

                                            // Rows without a key are skipped silently and do not
                                            // count toward the returned total.
                                            if (!String.IsNullOrEmpty(entity.ItemName))
                                            {
                                                foreach (var prop in properties)
                                                {
                                                    var property = prop.Trim(new char[] { '[', ']' });
                                                    if (!String.IsNullOrEmpty(property))
                                                    {
                                                        // GetOrdinal throws for an unknown column. That
                                                        // throw reaches the outer catch, is logged and stops
                                                        // reading, while the rows already queued are still
                                                        // imported.
                                                        var ordinal = reader.GetOrdinal(property);

                                                        // NULL columns add no property at all, rather than a
                                                        // property with an empty value.
                                                        if (!reader.IsDBNull(ordinal))
                                                        {
                                                            var prp = new TableEntityProperty
                                                            {
                                                                Name = property,
                                                            };

                                                            var value = reader[property];
                                                            if (value != null)
                                                            {
                                                                // The conversion is chosen by the column's declared
                                                                // field type, not by the runtime value.
                                                                switch (Type.GetTypeCode(reader.GetFieldType(ordinal)))
                                                                {
                                                                    case TypeCode.Boolean:
                                                                        // Booleans are stored as "1" or "0".
                                                                        prp.Value = Convert.ToBoolean(value) ? "1" : "0";
                                                                        break;

                                                                    case TypeCode.Char:
                                                                    case TypeCode.SByte:
                                                                    case TypeCode.Byte:
                                                                    case TypeCode.Int16:
                                                                    case TypeCode.UInt16:
                                                                    case TypeCode.Int32:
                                                                    case TypeCode.UInt32:
                                                                    case TypeCode.Int64:
                                                                    case TypeCode.UInt64:
                                                                    case TypeCode.Single:
                                                                    case TypeCode.Double:
                                                                    case TypeCode.Decimal:
                                                                    case TypeCode.String:
                                                                        // Plain ToString follows the current culture, so a
                                                                        // decimal 1.5 can become "1,5" under a culture that
                                                                        // uses a decimal comma.
                                                                        prp.Value = value.ToString();
                                                                        break;

                                                                    case TypeCode.DateTime:
                                                                        // The "s" pattern gives yyyy-MM-ddTHH:mm:ss with no
                                                                        // offset.
                                                                        prp.Value = ((DateTime)value).ToString("s");
                                                                        break;

                                                                    default:
                                                                        if (value is Byte[])
                                                                        {
                                                                            // Lowercase hex with two digits per byte, e.g. bytes
                                                                            // 0x0A, 0xFF give "0aff".
                                                                            prp.Value = String.Join(String.Empty, ((Byte[])value).Select(x => x.ToString("x2", CultureInfo.InvariantCulture)));
                                                                        }
                                                                        else if (value is DateTimeOffset)
                                                                        {
                                                                            // Keeps the offset, written as e.g. "+02:00" at the
                                                                            // end.
                                                                            prp.Value = ((DateTimeOffset)value).ToString("yyyy-MM-ddTHH:mm:sszzz");
                                                                        }
                                                                        else if (value is Guid)
                                                                        {
                                                                            // "D" is the hyphenated 32-digit form.
                                                                            prp.Value = ((Guid)value).ToString("D");
                                                                        }
                                                                        // For any other type, Value is not assigned, but the
                                                                        // property is still added below.
                                                                        break;
                                                                }
                                                            }

                                                            entity.Properties.Add(prp);
                                                        }
                                                    }
                                                }

                                                // Blocks while the queue is full; on cancellation it
                                                // throws OperationCanceledException, which is
                                                // swallowed by the empty catch.
                                                source.Add(entity, token);
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                connection.Close();
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        logCallback(ex.ToString());
                    }
                }
                finally
                {
                    // Completing in finally releases the workers even when the connection or query
                    // fails.
                    source.CompleteAdding();
                }
            });

            Int64 totalRows = 0;
            object lockObj = new object();

            // Same lock-and-batch consumer scheme as DeleteExistingData, calling InsertBatch
            // instead.
            Parallel.For(0, useMultipleThreads ? Environment.ProcessorCount : 1, new ParallelOptions
            {
                CancellationToken = token,
                MaxDegreeOfParallelism = useMultipleThreads ? Environment.ProcessorCount : 1
            },
            (_, state) =>
            {
                var entities = new List<TableEntity>(32);

                while (true)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    Monitor.Enter(lockObj);
                    Boolean held = true;

                    while (true)
                    {
                        try
                        {
                            entities.Add(source.Take(token));

                            if (entities.Count >= BatchSize)
                            {
                                Monitor.Exit(lockObj);
                                held = false;
                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }

                                Int64 rows = Interlocked.Add(ref totalRows, this.InsertBatch(account, tableName, entities, token, logCallback));
                                progressCallback(0, String.Format(Resources.ImportingDataRows, rows));

                                entities.Clear();
                                break;
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            Monitor.Exit(lockObj);

                            if (token.IsCancellationRequested)
                            {
                                return;
                            }

                            if (entities.Count > 0)
                            {
                                Int64 rows = Interlocked.Add(ref totalRows, this.InsertBatch(account, tableName, entities, token, logCallback));
                                progressCallback(0, String.Format(Resources.ImportingDataRows, rows));
                            }
                            return;
                        }
                        catch (Exception)
                        {
                            if (held)
                            {
                                Monitor.Exit(lockObj);
                            }
                            return;
                        }
                    }
                }
            });

            // Counts entities written by successful batch calls plus those written by successful
            // individual inserts.
            return totalRows;
        }

        /// <summary>
        /// Reads synchronously and writes nothing. Values use plain ToString instead of the
        /// type-based conversion used by the import.
        /// </summary>
        public List<TableEntity> ReadPreviewData(SqlConnectionProperties connectionProperties, String query, SqlImportSourceType queryType, String itemName, List<String> properties, CancellationToken token, Action<Int32, String> callback)
        {
            callback(0, Resources.EstablishingConnection);

            using (var connection = new SqlConnection(connectionProperties.ToString()))
            {
                connection.Open();

                try
                {
                    callback(0, Resources.ExecutingQuery);

                    using (var command = new SqlCommand())
                    {
                        command.Connection = connection;
                        command.CommandText = queryType == SqlImportSourceType.TableView ? String.Format("SELECT * FROM {0}", query) : query;

                        var entities = new List<TableEntity>();

                        using (var reader = command.ExecuteReader())
                        {
                            // Read runs before the count test, so one more row is fetched after
                            // the cap of 100 is reached, but it is not kept.
                            while (reader.Read() && entities.Count < PreviewCount)
                            {
                                var entity = new TableEntity();

                                // A NULL key becomes DBNull, whose ToString is empty, so such rows
                                // fail the check below.
                                entity.ItemName = reader[itemName.Trim(new char[] { '[', ']' })].ToString();

                                foreach (var prop in properties)
                                {
                                    var property = prop.Trim(new char[] { '[', ']' });
                                    if (!String.IsNullOrEmpty(property))
                                    {
                                        if (!reader.IsDBNull(reader.GetOrdinal(property)))
                                        {
                                            var prp = new TableEntityProperty
                                            {
                                                Name = property,
                                                Value = reader[property].ToString(),
                                            };
                                            entity.Properties.Add(prp);
                                        }
                                    }
                                }

                                // Rows with an empty key are read but neither kept nor counted
                                // toward the cap.
                                if (!String.IsNullOrEmpty(entity.ItemName))
                                {
                                    entities.Add(entity);

                                    // PreviewCount / 10 is 10, so cancellation is checked and
                                    // progress reported every 10 kept rows. The reported number is
                                    // entities.Count * 100 / 100, e.g. 40 at 40 rows, which is a
                                    // percentage of the 100-row cap.
                                    if (entities.Count % (PreviewCount / 10) == 0)
                                    {
                                        token.ThrowIfCancellationRequested();
                                        callback(entities.Count * PreviewCount / PreviewCount, String.Format(Resources.ReadingDataRows, entities.Count));
                                    }
                                }
                            }
                        }

                        return entities;
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }
}
