/*
 * Loads table entities on a background thread and hands them to a TableManager on the
 * SynchronizationContext captured at construction. Start picks one of three fetch modes, runs it
 * at most once per instance, and posts the callback with any exception. Each mode pages through
 * the table with partition and row continuation keys, which start from the manager's values and
 * are written back to it afterwards. Abort and every Start call FetchTimestamp.Inc. Once the
 * shared value no longer equals the one this fetch recorded, it stops paging and skips pending
 * manager updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalraRo.TableXplorer.Common.Storage;


namespace TalraRo.TableXplorer.Azure.Infrastructure {
    internal class FetchThread {
        public const int MaxListEntities = 1000;
        private bool m_aborted;
        private Thread m_thread;
        private int m_timestamp;

        private string m_nextPartitionKey;
        private string m_nextRowKey;
        private long m_executionTime;
        private readonly TableManager m_manager;

        /// <summary>
        /// Captured from the constructing thread, and every manager update and the completion
        /// callback run through it.
        /// </summary>
        private readonly SynchronizationContext m_context;

        public IStorageAccount Account {
            get;
            set;
        }

        public string TableName {
            get;
            set;
        }

        public string Where {
            get;
            set;
        }

        public int? Rows {
            get;
            set;
        }

        public IEnumerable<string> Columns { get;
            set;
        }

        public FetchThread(TableManager manager) {
            m_manager = manager;
            m_nextRowKey = manager.NextRowKey;
            m_nextPartitionKey = manager.NextPartitionKey;
            m_context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Does not stop the thread, and the running fetch only notices at its next
        /// IsCancellationPending check.
        /// </summary>
        public void Abort() {
            if (!m_aborted && m_thread != null) {
                m_aborted = true;
                FetchTimestamp.Inc();
            }
        }

        public void Start(FetchActionType queryType, Action<Exception> callback) {
            // A second Start on the same instance does nothing, and its callback is never called.
            if (m_thread != null)
                return;

            FetchTimestamp.Inc();
            m_timestamp = FetchTimestamp.Get();

            Action threadAction;
            switch (queryType) {
                case FetchActionType.Append:
                    threadAction = FetchAppend;
                    break;
                case FetchActionType.FetchAll:
                    threadAction = FetchAppendAll;
                    break;
                default:
                    threadAction = Fetch;
                    break;
            }

            m_thread = new Thread(_ => {
                Exception exception = null;
                try {
                    threadAction();
                } catch (Exception ex) {
                    exception = ex;
                } finally {
                    // Post queues the callback without waiting and passes null on success, and it
                    // runs even after cancellation.
                    m_context.Post(state => callback((Exception)state), exception);
                }
            })
            { IsBackground = true, Priority = ThreadPriority.Normal };
            m_thread.Start();
        }

        public bool IsCancellationPending {
            get {
                return !FetchTimestamp.IsEqual(m_timestamp);
            }
        }

        /// <summary>
        /// Called in background-thread.
        /// </summary>
        private void FetchAppendAll() {
            // Fetches pages of MaxListEntities until neither continuation key remains, summing
            // each page's time. Because these calls pass willExecuteOnce false, the keys and the
            // total time reach the manager only once, after the loop.
            long executionTime = 0;
            try {
                do {
                    if (IsCancellationPending)
                        return;
                    Fetch(MaxListEntities, true, false);
                    executionTime += m_executionTime;
                } while (m_nextPartitionKey != null || m_nextRowKey != null);
            } catch (Exception) {
                executionTime += m_executionTime;
                throw;
            } finally {
                if (!IsCancellationPending) {
                    m_executionTime = executionTime;
                    // Synchronous thread invoke
                    m_context.Send(_ => {
                        if (!IsCancellationPending) {
                            m_manager.NextRowKey = m_nextRowKey;
                            m_manager.ExecutionTime = m_executionTime;
                            m_manager.NextPartitionKey = m_nextPartitionKey;
                        }
                    }, null);
                }
            }
        }

        /// <summary>
        /// Called in background-thread.
        /// </summary>
        private void FetchAppend() {
            Fetch(Rows ?? MaxListEntities, true, true);
        }

        /// <summary>
        /// Called in background-thread.
        /// </summary>
        private void Fetch() {
            Fetch(Rows ?? MaxListEntities, false, true);
        }

        /// <summary>
        /// Called in background-thread.
        /// Excutes in background thread, but accesses UI - two actions runs synch in UI thread.
        /// </summary>
        private void Fetch(int? rows, bool append, bool willExecuteOnce) {
            // Works on local copies of the keys, so the fields change only once the loop completes
            // uncancelled.
            var nextRowKey = m_nextRowKey;
            var nextPartitionKey = m_nextPartitionKey;
            if (rows == null)
                rows = MaxListEntities;

            var entities = new List<TableEntity>(rows.Value);
            var context = new TableContext(Account);

            var startTicks = DateTime.UtcNow.Ticks;
            try {
                do {
                    if (IsCancellationPending)
                        return;
                    // Each call asks only for the rows still missing: with rows 1000 and 600
                    // returned, the next call asks for 400. The ref keys advance to the following
                    // page.
                    entities.AddRange(context.GetEntities(TableName, Where, (Columns == null) ? null : Columns.ToArray(), rows.Value - entities.Count, ref nextPartitionKey, ref nextRowKey));
                } while (entities.Count < rows && (nextPartitionKey != null || nextRowKey != null));

                m_executionTime = DateTime.UtcNow.Ticks - startTicks;
                m_nextRowKey = nextRowKey;
                m_nextPartitionKey = nextPartitionKey;

                // Only update manager if action is not canceled.
                if (IsCancellationPending)
                    return;

                m_context.Send(_ => {
                    if (IsCancellationPending)
                        return;

                    // Append adds to the shown entities and otherwise replaces them, and
                    // NumberOfRows grows in both cases.
                    if (append) {
                        m_manager.AppendEntities(entities);
                    } else {
                        m_manager.SetEntities(entities);
                    }

                    m_manager.NumberOfRows += entities.Count;
                    m_manager.RefreshStatusBar();

                }, null);
            } catch (Exception) {
                m_executionTime = DateTime.UtcNow.Ticks - startTicks;
                // Clears both keys so no continuation is offered after a failure, and the
                // exception then reaches Start's catch and the callback.
                m_nextRowKey = m_nextPartitionKey = null;
                throw;
            } finally {
                // Single-shot fetches publish the keys and time here, also after a failure, while
                // FetchAppendAll publishes them itself.
                if (willExecuteOnce && !IsCancellationPending) {
                    // Execute if not being cancelled
                    m_context.Send(_ => {
                        if (!IsCancellationPending) {
                            m_manager.NextRowKey = m_nextRowKey;
                            m_manager.ExecutionTime = m_executionTime;
                            m_manager.NextPartitionKey = m_nextPartitionKey;
                        }
                    }, null);
                }
            }
        }
    }
}
