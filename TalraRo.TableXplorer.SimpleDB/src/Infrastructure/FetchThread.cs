/*
 * Loads table entities on a background thread and hands the results back through the
 * SynchronizationContext captured at construction. Cancellation uses a shared counter: Start and
 * Abort bump FetchTimestamp, and a fetch whose saved value no longer matches stops at its next
 * check, so starting a newer fetch cancels older ones. Results, the continuation token and the
 * elapsed ticks reach the TableManager through blocking Send calls, each of which rechecks
 * cancellation. Once the thread has started, the completion callback is always posted, carrying
 * the exception or null.
 */
using System;
using System.Collections.Generic;

using System.Threading;

using DDebug = System.Diagnostics.Debug;
using DTrace = System.Diagnostics.Trace;
using BIndex = System.Int32;

using BException = System.Exception;
using BAction = System.Action<System.Exception>;
using BThread = System.Threading.Thread;
using BParam = System.Threading.ParameterizedThreadStart;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    class FetchThread
    {
        #region Members

        bool m_aborted;

        BThread m_thread;
        int m_timestamp;
        string m_nextToken;
        long m_executionTime;

        TableManager m_manager;
        SynchronizationContext m_context;

        #endregion

        #region Initialization

        /// <summary>
        /// Construct this on the UI thread, because its SynchronizationContext is captured here and
        /// used for every Send and Post; paging resumes from the manager's current NextToken.
        /// </summary>
        public FetchThread(TableManager manager) {
            m_manager = manager;
            m_nextToken = manager.NextToken;
            m_context = SynchronizationContext.Current;
        }

        #endregion

        #region Properties

        public IStorageAccount Account { get; set; }
        public string TableName { get; set; }
        public string Query { get; set; }
        public int? Rows { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing before Start or on a second call; otherwise bumping the counter makes
        /// IsCancellationPending true for this fetch.
        /// </summary>
        public void Abort() {
            if (!m_aborted) {
                if (m_thread != null) {
                    m_aborted = true;
                    FetchTimestamp.Inc();
                }
            }
        }

        /// <summary>
        /// Each instance runs at most one thread, and later calls return without effect. Query
        /// types other than Append and FetchAll load up to Rows entities that replace the current
        /// ones.
        /// </summary>
        public void Start(FetchActionType queryType, BAction callback) {
            if (m_thread != null) {
                return;
            }

            FetchTimestamp.Inc();
            
            m_timestamp = FetchTimestamp.Get();

            Action threadAction = null;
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

            m_thread = new BThread((_) => {
                BException ex = null;
                try {
                    threadAction();
                }
                catch (BException e) {
                    ex = e;
                }
                finally {
                    m_context.Post(state => callback((BException)state), ex);
                }
            });
            m_thread.IsBackground = true;
            m_thread.Priority = ThreadPriority.Normal;
            m_thread.Start();
        }

        public bool IsCancellationPending {
            get { return !FetchTimestamp.IsEqual(m_timestamp); }
        }

        /// <summary>
        /// Pages until no continuation token is left. It calls Fetch with willExecuteOnce false, so
        /// the token and the summed ticks are published only once at the end, including after a
        /// failure.
        /// </summary>
        private void FetchAppendAll() {
            long executionTime = 0;
            try {
                do {
                    if (IsCancellationPending)
                        return;
                    Fetch(null, true, false);
                    executionTime += m_executionTime;
                }
                while (m_nextToken != null);
            }
            catch (Exception) {
                executionTime += m_executionTime;
                throw;
            }
            finally {
                if (!IsCancellationPending) {
                    // NOTE: sent to sync main thread
                    m_executionTime = executionTime;
                    m_context.Send((_) => {
                        if (!IsCancellationPending) {
                            m_manager.NextToken = m_nextToken;
                            m_manager.ExecutionTime = m_executionTime;
                        }
                    }, null);
                }
            }
        }

        private void FetchAppend() {
            Fetch(null, true, true);
        }

        private void Fetch() {
            Fetch(Rows, false, true);
        }

        /// <summary>
        /// With rows null the loop makes one request, because the while test needs rows. With rows
        /// 100 and a first page of 60 plus a token, it asks for 40 more.
        /// </summary>
        private void Fetch(int? rows, bool append, bool willExecuteOnce) {
            
            var nextToken = m_nextToken;
            var entities = new List<TableEntity>();
            var context = new TableContext(Account);
            var startTimestamp = DateTime.UtcNow.Ticks;
            try {
                do {
                    if (IsCancellationPending)
                        return;
                    
                    entities.AddRange(context.GetEntities(TableName, Query, null, rows - entities.Count, ref nextToken));
                }
                while (nextToken != null &&
                    (rows != null && entities.Count < rows));

                // The elapsed time is in DateTime ticks of 100 nanoseconds.
                m_executionTime = DateTime.UtcNow.Ticks - startTimestamp;
                m_nextToken = nextToken;

                // Cancellation is checked again inside the delegate because it can change while
                // Send waits for the UI thread, and stale results must not reach the manager.
                if (IsCancellationPending)
                    return;

                // NOTE: sent to sync main thread
                m_context.Send((_) => {

                    if (IsCancellationPending)
                        return;

                    if (append)
                        m_manager.AppendEntities(entities);
                    else
                        m_manager.SetEntities(entities);

                    m_manager.NumberOfRows += entities.Count;
                    m_manager.RefreshStatusBar();

                }, null);
            }
            catch (Exception) {
                // On failure the token is cleared so no further page is requested, and the
                // exception passes to the thread wrapper and then to the callback.
                m_executionTime = DateTime.UtcNow.Ticks - startTimestamp;
                m_nextToken = null;
                throw;
            }
            finally {
                // NOTE: sent to sync main thread
                if (willExecuteOnce && !IsCancellationPending) {
                    m_context.Send((_) => {
                        if (!IsCancellationPending) {
                            m_manager.NextToken = m_nextToken;
                            m_manager.ExecutionTime = m_executionTime;
                        }
                    }, null);
                }
            }
        }

        #endregion
    }
}
