/*
 * Bulk operations on one table, each working through data contexts that the factory creates for
 * the account. DeleteExistingData and RetrieveExistingData page through the whole table with the
 * same raw query and continuation-key loop, and check the caller's callback before each page so
 * the caller can stop early. DeleteExistingData deletes each page in per-partition batches, while
 * RetrieveExistingData collects the keys. InsertBatch writes a given list in the same
 * per-partition batches.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace TalraRo.TableXplorer.Common
{
    public static class TableStorageHelper
    {
        /// <summary>
        /// True only for the five listed runtime failures, which the delete path rethrows. Every
        /// other exception type returns false.
        /// </summary>
        public static bool IsExceptionCritical(Exception e)
        {
            return e is ThreadAbortException ||
                   e is StackOverflowException ||
                   e is OutOfMemoryException ||
                   e is ExecutionEngineException ||
                   e is AccessViolationException;
        }

        /// <summary>
        /// Returns false as soon as the callback does, and pages already processed stay deleted.
        /// ExecuteRaw overwrites nextpk and nextrk by reference, and the loop repeats while either
        /// is non-null.
        /// </summary>
        public static bool DeleteExistingData(string tableName, IStorageFactory factory, IStorageAccount acc, Func<bool> callback)
        {
            string nextpk = null, nextrk = null;
            do {
                // Call callback.
                if (!callback())
                    return false;
                // Get existing table data.
                var ctx = factory.CreateDataContext(acc.AccountInfo);
                // Relative query for every entity of the table, such as Orders(). A 90-second
                // timeout parameter is added unless the account name is the dev-store account.
                var uri = string.Format("{0}()", tableName);
                var isDevStore = "devstoreaccount1".Equals(acc.AccountInfo.AccountName, StringComparison.OrdinalIgnoreCase);
                if (!isDevStore)
                    uri += "?timeout=90";

                // Continuation keys are appended only when a partition key is present, and the
                // separator depends on whether the timeout already opened the query string. For
                // table Orders with keys p1 and r1 this gives
                // Orders()?timeout=90&NextPartitionKey=p1&NextRowKey=r1, or
                // Orders()?NextPartitionKey=p1&NextRowKey=r1 on the dev store.
                if (!string.IsNullOrEmpty(nextpk)) {
                    if (isDevStore)
                        uri += "?";
                    else
                        uri += "&";
                    uri = uri + "NextPartitionKey=" + nextpk;

                    if (!string.IsNullOrEmpty(nextrk))
                        uri = uri + "&NextRowKey=" + nextrk;
                }
                var list = new List<ITableEntity>(ctx.ExecuteRaw<ITableEntity>(new Uri(uri, UriKind.Relative), ref nextpk, ref nextrk));

                // Group the entities by PartitionKey
                var batches = list.ToLookup(entity => entity.PartitionKey, entity => entity, StringComparer.CurrentCulture);
                            

                // Each group represents a batch that can be performed on the data service
                foreach (var batch in batches) {
                    // A fresh context for each partition group keeps each batch commit to that
                    // group's deletes.
                    ctx = factory.CreateDataContext(acc.AccountInfo);
                    try {
                        foreach (var entity in batch) {
                            // Delete entity
                            ctx.DeleteEntity(tableName, entity);
                        }
                        // SaveChangesOptions.Batch -> batching enabled
                        ctx.CommitChangesWithRetries(TableDataContextSaveOptions.Batch);             
                    } catch (Exception e) {
                        // Critical failures escape. For any other failure, the same context
                        // commits again with ContinueOnError, and non-critical errors from that
                        // retry are dropped so the remaining groups and pages still run.
                        if (IsExceptionCritical(e))
                            throw;
                        // Save changes, 1 by 1 if error occurs.
                        try {
                            ctx.CommitChangesWithRetries(TableDataContextSaveOptions.ContinueOnError);
                        } catch (Exception e2) {
                            if (IsExceptionCritical(e2))
                                throw;
                        }
                    }
                }
            } while (nextpk != null || nextrk != null);
            return true;
        }

        /// <summary>
        /// On success, entities holds one key for each distinct entity across all pages. When the
        /// callback stops the scan, entities is null and the method returns false.
        /// </summary>
        public static bool RetrieveExistingData(string tableName, IStorageFactory factory, IStorageAccount acc, out Dictionary<string, string> entities, Func<bool> callback)
        {
            string nextpk = null, nextrk = null;
            var dic = new Dictionary<string, string>();
            do {
                // Call callback.
                if (!callback()) {
                    entities = null;
                    return false;
                }
                // Get existing table data.
                var ctx = factory.CreateDataContext(acc.AccountInfo);
                var uri = string.Format("{0}()", tableName);
                var isDevStore = "devstoreaccount1".Equals(acc.AccountInfo.AccountName, StringComparison.OrdinalIgnoreCase);
                if (!isDevStore)
                    uri += "?timeout=90";

                if (!string.IsNullOrEmpty(nextpk)) {
                    if (isDevStore)
                        uri += "?";
                    else
                        uri += "&";
                    uri = uri + "NextPartitionKey=" + nextpk;

                    if (!string.IsNullOrEmpty(nextrk))
                        uri = uri + "&NextRowKey=" + nextrk;
                }
                var list = ctx.ExecuteRaw<ITableEntity>(new Uri(uri, UriKind.Relative), ref nextpk, ref nextrk);

                // Remember the key of each entity
                foreach (var ent in list) {
                    // The key is partition key, #, then row key, and the value is null because
                    // only membership matters. For example, A and 1 give A#1, and a repeated key
                    // just overwrites its entry.
                    dic[ent.PartitionKey + "#" + ent.RowKey] = null;
                }
            } while (nextpk != null || nextrk != null);
            entities = dic;
            return true;
        }


        /// <summary>
        /// Each partition group is committed as one batch on its own context. An empty list commits
        /// nothing, and a failed commit propagates, leaving earlier groups already written.
        /// </summary>
        public static void InsertBatch(List<ITableEntity> list, string tableName, IStorageFactory factory, IStorageAccount acc)
        {
            // Group the entities by PartitionKey
            var batches = list.ToLookup(entity => entity.PartitionKey, entity => entity, StringComparer.CurrentCulture);
            // Each group represents a batch that can be performed on the data service
            foreach (var batch in batches) {
                var ctx = factory.CreateDataContext(acc.AccountInfo);
                // Write batch
                foreach (var entity in batch) {
                    // An InvalidOperationException from queuing an entity is rethrown as a
                    // conflicting-row-key error, wrapping the original, before that group is
                    // committed.
                    try {
                        // Create entity
                        ctx.CreateEntity(tableName, entity);
                    } catch (InvalidOperationException e) {
                        // Processing error: 
                        // Consider that an InvalidOperationException exception is related
                        // to conflicting data a the row key level.
                        throw new InvalidOperationException(Messages.ConflitictingRowKeys, e);
                    }
                }
                // SaveChangesOptions.Batch -> batching enabled
                ctx.CommitChangesWithRetries(TableDataContextSaveOptions.Batch);
            }
        }
    }
}
