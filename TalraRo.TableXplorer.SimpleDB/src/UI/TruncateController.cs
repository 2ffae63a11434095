/*
 * Deletes every item of a table, or only the items matched by a query. A producer task streams the
 * items into a bounded queue, and one worker per processor takes them off the queue and deletes
 * them in batches. Progress is reported through the callback as a running total. The method
 * returns only after all workers stop, giving the count of items whose deletion succeeded.
 * Cancellation through the token stops the producer, the waits on the queue and the workers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    /// <summary>
    /// Handles tasks related to the truncation of data.
    /// </summary>
    internal class TruncateController
    {
        private const int BatchSize = 25;

        public TruncateModel Model { get; private set; }

        public TruncateController(IStorageAccount account, string table)
        {
            Model = new TruncateModel(account, table);
        }

        /// <summary>
        /// Tries one batch delete and returns the batch size. If that throws, it deletes each item
        /// on its own in parallel and counts only the deletions that succeed.
        /// </summary>
        private long DeleteEntities(IStorageAccount account, string tableName, List<TableEntity> entities, CancellationToken token)
        {
            try
            {
                new TableContext(account).DeleteBatch(tableName, entities);

                return entities.Count;
            }
            catch (Exception)
            {
                // fall back to deleting the items one at a time when the batch fails

                long rows = 0;

                Parallel.ForEach(entities, new ParallelOptions { CancellationToken = token, MaxDegreeOfParallelism = Environment.ProcessorCount }, entity =>
                {
                    try
                    {
                        new TableContext(account).DeleteEntity(tableName, entity);

                        Interlocked.Increment(ref rows);
                    }
                    catch (Exception)
                    {
                    }
                });

                return rows;
            }
        }

        public long TruncateData(IStorageAccount account, string tableName, string query, CancellationToken token, Action<int, string> callback)
        {
            callback(0, string.Format(Resources.TruncatingData));

            // The queue holds at most 1024 items, so the producer waits when deletion falls
            // behind.
            var col = new BlockingCollection<TableEntity>(1024);

            Task.Factory.StartNew(() =>
            {
                try
                {
                    string nextToken = null;

                    do
                    {
                        if (token.IsCancellationRequested)
                        {
                            col.CompleteAdding();

                            break;
                        }

                        // Without a custom query only item names are selected, which is all a
                        // delete needs. The loop pages until no continuation token is returned.
                        var entities = new TableContext(account).GetEntities(tableName, query, string.IsNullOrEmpty(query) ? new[] { "itemName()" } : null, null, ref nextToken);

                        foreach (var entity in entities)
                        {
                            col.Add(entity, token);
                        }
                    }
                    while (nextToken != null);

                    col.CompleteAdding();
                }
                catch (Exception)
                {
                    // Completing the queue on any failure lets the workers drain what is left and
                    // stop instead of waiting for more items.
                    col.CompleteAdding();
                }
            }, token);

            long totalRows = 0;

            object lockObj = new object();

            Parallel.For(0, Environment.ProcessorCount, new ParallelOptions { CancellationToken = token, MaxDegreeOfParallelism = Environment.ProcessorCount }, (_, state) =>
            {
                var entities = new List<TableEntity>(32);

                for (; !token.IsCancellationRequested; )
                {
                    // The lock lets only one worker at a time fill a whole batch of 25, so a batch
                    // is never split across workers.
                    Monitor.Enter(lockObj);

                    bool lockHeld = true;

                    try
                    {
                        do
                        {
                            entities.Add(col.Take(token));
                        }
                        while (entities.Count < BatchSize);

                        Monitor.Exit(lockObj);

                        lockHeld = false;

                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        // Deleting happens outside the lock, so other workers can fill batches
                        // meanwhile; the shared total is updated atomically.
                        long rows = Interlocked.Add(ref totalRows, DeleteEntities(account, tableName, entities, token));

                        callback(0, string.Format(Resources.TruncatingDataRows, rows));

                        entities.Clear();
                    }
                    catch (InvalidOperationException)
                    {
                        // Take throws InvalidOperationException once the queue is complete and
                        // empty. The partial batch left behind is then deleted and the worker
                        // ends.
                        Monitor.Exit(lockObj);

                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        if (entities.Count > 0)
                        {
                            long rows = Interlocked.Add(ref totalRows, DeleteEntities(account, tableName, entities, token));

                            callback(0, string.Format(Resources.TruncatingDataRows, rows));
                        }

                        break;
                    }
                    catch (Exception)
                    {
                        // Other failures, such as Take being cancelled, release the lock if it is
                        // still held and let the loop condition see the cancellation.
                        if (lockHeld)
                        {
                            Monitor.Exit(lockObj);
                        }
                    }
                }
            });

            return totalRows;
        }
    }
}
