/*
 * Runs a table query on a background thread and hands the results to a model on the thread that
 * built the object, through its captured SynchronizationContext. Start stamps the run with a fresh
 * value of the shared FetchTimestamp counter and picks one of three routines: one page that
 * replaces the model's entities, one page that is appended, or pages appended until the service
 * returns no continuation keys. Any later Start or Abort on any FetchThread bumps the same
 * counter, so an older run sees IsCancellationPending and stops touching the model. Continuation
 * keys and execution time are read from the model at construction and written back when a run
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer
{
    internal class FetchThread
    {
        // This value is defined by the service
        public const int MaxListEntities = 1000;
        /// <summary>
        /// Continuation keys seeded from the model; each successful page replaces them, and both
        /// are null once the service has no more rows.
        /// </summary>
        public String NextPartitionKey { get; private set; }
        public String NextRowKey { get; private set; }
        public String TableName { get; set; }
        public String FilterExpression { get; set; }
        /// <summary>
        /// Elapsed DateTime ticks (100 ns units) of the last Fetch call, or the summed total after
        /// FetchAppendAll.
        /// </summary>
        public Int64 ExecutionTime { get; private set; }
        private TableToolWindowModel Model { get; set; }
        private SynchronizationContext Context { get; set; }
        private Thread Thread { get; set; }
        /// <summary>
        /// Counter value taken at Start, compared with the live counter by IsCancellationPending.
        /// </summary>
        private Int32 Timestamp { get; set; }
        private bool Aborted { get; set; }

        public FetchThread(TableToolWindowModel model)
        {            
            Model = model;
            NextRowKey = model.NextRowKey;
            NextPartitionKey = model.NextPartitionKey;
            // The object must be constructed on the thread whose context should receive results;
            // where no context is current this stays null and the later Post or Send calls would
            // throw.
            Context = SynchronizationContext.Current;
        }

        public void Abort()
        {            
            // Bumping the counter before aborting makes any queued Post or Send delegate see the
            // run as cancelled; repeated calls and calls before Start do nothing.
            if (!Aborted && Thread != null)
            {
                Aborted = true;
                FetchTimestamp.Inc();
                Thread.Abort();
            }
        }

        public void Start(FetchActionType queryType, Action<Exception> callback)
        {
            // Each instance runs at most once; a second Start is ignored.
            if (Thread != null)
            {
                return;
            }
            // Incrementing here also cancels every earlier run still in flight, on any
            // FetchThread.
            FetchTimestamp.Inc();
            Timestamp = FetchTimestamp.Get();
            Action threadAction = null;
            switch (queryType)
            {                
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
            Thread = new Thread(delegate() {
                                            Exception error = null;
                                            try
                                            {
                                                threadAction();                                                
                                            }
                                            catch (Exception ex)
                                            {
                                                error = ex;
                                            }                                            
                                            finally
                                            {
                                                if (!IsCancellationPending)
                                                {
                                                    // Post is asynchronous, so the check is repeated
                                                    // when the delegate runs in case a newer fetch
                                                    // started meanwhile; the callback receives null on
                                                    // success.
                                                    Context.Post(state => { if (!IsCancellationPending) callback((Exception)state); }, error);
                                                }
                                            }
                                        })
                                {
                                  IsBackground = true,
                                  Priority = ThreadPriority.Normal
                                };
            Thread.Start();
        }

        public bool IsCancellationPending
        {
            get
            {
                // True once anyone has incremented the shared counter since this run's Start.
                return !FetchTimestamp.IsEqual(Timestamp);
            }
        }

        private void FetchAppendAll()
        {                        
            long executionTime = 0;
            try
            {                
                do
                {
                    if (IsCancellationPending)
                    {
                        return;
                    }
                    // willExecuteOnce is false so each page leaves the model's keys alone; they
                    // are written once in the finally block.
                    Fetch(MaxListEntities, true, false);
                    // Example: 2500 matching rows give three calls returning 1000, 1000 and 500
                    // entities, and their three durations are summed.
                    executionTime += ExecutionTime;
                }
                while (NextPartitionKey != null || NextRowKey != null);                
            }
            catch (Exception)
            {
                // Adds the failed call's time, which Fetch recorded before rethrowing.
                executionTime += ExecutionTime;
                throw;
            }
            finally
            {                
                if (!IsCancellationPending)
                {
                    // Replaces the last page's duration with the total so the model sees the whole
                    // run; after a failure the keys are null, as Fetch cleared them.
                    ExecutionTime = executionTime;
                    // This MUST be a SYNC call because if we wouldn't wait, we would be leaving a thread becoming uncontrolable
                    Context.Send(delegate { if (!IsCancellationPending) 
                                            {
                                                Model.NextRowKey = NextRowKey;
                                                Model.ExecutionTime = ExecutionTime;
                                                Model.NextPartitionKey = NextPartitionKey;
                                            }
                    }, null);
                }                
            }            
        }

        private void FetchAppend()
        {
            Fetch(MaxListEntities, true, true);            
        }

        private void Fetch()
        {
            Fetch(MaxListEntities, false, true);
        }

        private void Fetch(Int32 maxcount, bool append, bool willExecuteOnce)
        {
            // Works on copies of the keys; GetEntities advances them by ref, and the properties
            // change only after the whole page succeeds.
            var nextRowKey = NextRowKey;
            var nextPartitionKey = NextPartitionKey;            
            var entities = new List<TableEntity>(maxcount);
            var context = new TableStorageDataServiceContext(Model.Account);
            var actionStartTime = DateTime.UtcNow.Ticks;
            try
            {
                // Repeats until maxcount entities are collected or both continuation keys come
                // back null.
                do
                {
                    if (IsCancellationPending)
                    {
                        return;
                    }
                    // Asks only for what is still missing: if the first call returns 600 of 1000,
                    // the next asks for 400.
                    var remaining = maxcount - entities.Count;
                    entities.AddRange(context.GetEntities<TableEntity>(TableName, FilterExpression, remaining, ref nextPartitionKey, ref nextRowKey).ToList());
                }
                while (entities.Count < maxcount && (nextPartitionKey != null || nextRowKey != null));
                ExecutionTime = DateTime.UtcNow.Ticks - actionStartTime;
                NextRowKey = nextRowKey;
                NextPartitionKey = nextPartitionKey;                
                // A run cancelled during the last request still stores its keys but does not touch
                // the model.
                if (IsCancellationPending)
                {
                    return;
                }         
                // Send blocks until the model has taken the entities; append selects
                // AppendEntities over SetEntities.
                Context.Send(delegate { if (!IsCancellationPending) { if (append) Model.AppendEntities(entities); else Model.SetEntities(entities); } }, null);
            }            
            catch (Exception)
            {
                ExecutionTime = DateTime.UtcNow.Ticks - actionStartTime;
                // Clears the keys so no continuation from a failed page is offered; the exception
                // then reaches Start's handler and the callback.
                NextRowKey = NextPartitionKey = null;
                throw;
            }
            finally
            {
                // Only single-page runs push keys and time here; FetchAppendAll passes false and
                // does it once for all its pages.
                if (willExecuteOnce && !IsCancellationPending)
                {
                    Context.Send(delegate { if (!IsCancellationPending) { Model.NextRowKey = NextRowKey; Model.ExecutionTime = ExecutionTime; Model.NextPartitionKey = NextPartitionKey; } }, null);                
                }
            }                        
        }
    }
}
