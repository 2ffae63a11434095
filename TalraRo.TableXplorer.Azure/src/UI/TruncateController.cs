/*
 * Deletes the rows of a storage table, either all of them or those matched by an optional select
 * query, and reports a running count through a callback. TruncateData starts one producer task
 * that pages key-only entities into a bounded queue. Meanwhile one worker per processor core pulls
 * runs of entities from that queue under a shared lock and cuts them into batches of at most
 * BatchSize rows that share one partition key. Each batch goes to DeleteBatch, and the deleted-row
 * total is shared by all workers and updated atomically.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.Query;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class TruncateController
    {
        /// <summary>
        /// Upper bound on rows per delete batch; a worker flushes its list as soon as it reaches
        /// this count.
        /// </summary>
        private const int BatchSize = 100;

        public TruncateModel Model { get; private set; }

        public TruncateController(IStorageAccount account, string table)
        {
            Model = new TruncateModel(account, table);
        }

        /// <summary>
        /// Returns how many rows were deleted. It first tries the whole list as one batch delete;
        /// if that throws for any reason, it deletes each entity separately in parallel and counts
        /// only the ones that succeed, so a partly failed batch still removes what it can.
        /// </summary>
        private long DeleteBatch(IStorageAccount account,
            string tableName,
            List<TableEntity> entities,
            CancellationToken token)
        {
            try
            {
                var context = new TableContext(account);
                context.DeleteBatch(tableName, entities);
                return entities.Count;
            }
            catch (Exception)
            {
            }

            var totalRows = 0L;
            var items = entities;
            Parallel.ForEach(items, new ParallelOptions { CancellationToken = token, MaxDegreeOfParallelism = Environment.ProcessorCount }, entity =>
            {
                try
                {
                    var context = new TableContext(account);
                    // The wildcard ETag deletes the entity whatever its current version is.
                    context.DeleteEntity(tableName, entity, "*");
                    Interlocked.Increment(ref totalRows);
                }
                catch (Exception)
                {
                }
            });

            return totalRows;
        }
        
        /// <summary>
        /// Blocks until the producer and all workers finish, then returns the number of rows
        /// deleted.
        /// </summary>
        public long TruncateData(IStorageAccount account, string tableName, string query, CancellationToken token, Action<int, string> callback)
        {
            // Get the number of items to select.
            int? topRows = null;
            SelectQuery select = null;
            if (!string.IsNullOrEmpty(query))
            {
                // A query supplies both the filter and an optional row limit; with no query, every
                // row is targeted.
                select = SelectQuery.Parse(query);
                topRows = select.TopRows;
            }

            callback(0, string.Format(Resources.TruncatingData));

            // A capacity of 1024 makes Add block while the queue is full, so paging never runs far
            // ahead of deletion.
            var entitySource = new BlockingCollection<TableEntity>(1024);

            var t = Task.Factory.StartNew(() =>
            {
                try
                {
                    string continuationPartitionKey = null;
                    string continuationRowKey = null;

                    do
                    {
                        if (token.IsCancellationRequested)
                        {
                            entitySource.CompleteAdding();
                            return;
                        }

                        var context = new TableContext(account);

                        // Only the key columns are requested, since that is all a delete needs.
                        // GetEntities advances the two continuation keys, and the loop ends once
                        // both come back null.
                        var entities = context.GetEntities(tableName, select != null ? @select.Where : null, new[] { "PartitionKey", "RowKey" }, topRows, ref continuationPartitionKey, ref continuationRowKey);
                        foreach (var entity in entities)
                        {
                            entitySource.Add(entity, token);

                            // topRows counts down the rows still allowed: with TOP 3, the third
                            // added entity drops it to 0, which completes the queue and stops
                            // paging.
                            if (topRows.HasValue)
                            {
                                topRows--;
                                if (topRows <= 0)
                                {
                                    entitySource.CompleteAdding();
                                    return;
                                }
                            }
                        }
                    }
                    while (continuationPartitionKey != null || continuationRowKey != null);

                    entitySource.CompleteAdding();
                }
                catch (Exception)
                {
                    // Completing the queue on any failure, including a cancelled Add, lets the
                    // workers drain what was queued and exit instead of waiting forever in Take.
                    entitySource.CompleteAdding();
                }
            }, token);

            var totalRows = 0L;
            var lockObj = new object();

            // Start a parallel worker for each core in the machine
            Parallel.For(0, Environment.ProcessorCount, new ParallelOptions { CancellationToken = token, MaxDegreeOfParallelism = Environment.ProcessorCount }, (_, state) =>
            {
                var entities = new List<TableEntity>(128);
                while (true)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    // The lock lets only one worker take from the queue at a time, so each worker
                    // gathers a contiguous run of entities and runs are never interleaved between
                    // workers.
                    Monitor.Enter(lockObj);

                    while (true)
                    {
                        try
                        {
                            var entity = entitySource.Take(token);

                            if (entities.Count > 0)
                            {
                                var lastEntity = entities[entities.Count - 1];
                                // A change of partition key closes the batch: if 40 rows with key
                                // a are held and a row with key b is taken, the 40 are deleted and
                                // the list restarts with the b row.
                                if (!string.Equals(lastEntity.PartitionKey, entity.PartitionKey, StringComparison.CurrentCulture))
                                {
                                    // The lock is released before deleting so that other workers
                                    // can keep taking entities while this one waits on the delete.
                                    Monitor.Exit(lockObj);
                                    if (token.IsCancellationRequested)
                                    {
                                        return;
                                    }

                                    // Interlocked.Add returns the new shared total, which is the
                                    // number the progress message shows.
                                    var rows = Interlocked.Add(ref totalRows, DeleteBatch(account, tableName, entities, token));
                                    callback(0, string.Format(Resources.TruncatingDataRows, rows));
                                    entities.Clear();
                                    entities.Add(entity);
                                    break;
                                }
                            }

                            entities.Add(entity);
                            if (entities.Count >= BatchSize)
                            {
                                Monitor.Exit(lockObj);
                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }

                                var rows = Interlocked.Add(ref totalRows, DeleteBatch(account, tableName, entities, token));
                                callback(0, string.Format(Resources.TruncatingDataRows, rows));
                                entities.Clear();
                                break;
                            }
                        }
                        catch (System.InvalidOperationException)
                        {
                            // The collection has been marked as complete for adding, and there are no
                            // items left in it. Perform our last batch (if we have any) and exit the worker.
                            Monitor.Exit(lockObj);
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }

                            // Rows left over from an earlier partial run are flushed here.
                            if (entities.Count > 0)
                            {
                                var rows = Interlocked.Add(ref totalRows, DeleteBatch(account, tableName, entities, token));
                                callback(0, string.Format(Resources.TruncatingDataRows, rows));
                            }

                            return;
                        }
                        catch (Exception)
                        {
                            // Take(token) throws OperationCanceledException on cancel and ends up
                            // here, and so does a cancelled delete, which has released the lock
                            // already. The outer loop then sees the token and returns.
                            if (Monitor.IsEntered(lockObj))
                            {
                                Monitor.Exit(lockObj);
                            }
                            break;
                        }
                    }
                }
            });

            return totalRows;
        }
    }
}
