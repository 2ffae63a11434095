/*
 * Implements table-view ribbon commands: a base class that casts the untyped command state to
 * TableStorageCommandState and resolves the account and dialog owner, and a command that deletes
 * the selected entities. Execute sorts the selected row indexes in descending order and hands them
 * to DeleteEntities. That method shows a progress dialog, asks for confirmation on the captured UI
 * context, then deletes on a background task in batches of entities that share a partition key.
 * Each deleted row index is posted back to the UI context for removal. List change notifications
 * stay off until the continuation restores them and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common.Interop;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace TalraRo.TableXplorer.Azure.Commands
{
    /// <summary>
    /// Typed base for ribbon commands; the object overloads cast the state, so any other state type
    /// throws InvalidCastException.
    /// </summary>
    internal abstract class RibbonTableStorageContextCommand : RibbonContextCommand
    {
        public abstract bool IsEnabled(TableStorageCommandState state);
        public abstract void Execute(TableStorageCommandState state);
        /// <summary>
        /// Expects the command context to be a TableUIForm and reads the account from its UI
        /// control.
        /// </summary>
        protected IStorageAccount GetAccount(TableStorageCommandState state)
        {
            var form = (TableUIForm)state.Context;
            return form.UIControl.Account;
        }

        /// <summary>
        /// An MDI child passes the application owner, so dialogs are parented to the main window;
        /// any other form owns its dialogs itself.
        /// </summary>
        protected IWin32Window GetOwner(TableStorageCommandState state)
        {
            Form form = (Form)state.Context;
            return (form.IsMdiChild ? ApplicationHelper.Owner : (IWin32Window)state.Context);
        }

        /// <summary>
        /// Same owner choice as GetOwner, returned as a HandleRef for native calls.
        /// </summary>
        protected HandleRef GetOwnerHandleRef(TableStorageCommandState state)
        {
            Form form = (Form)state.Context;
            return (form.IsMdiChild ? ApplicationHelper.HandleRef : new HandleRef(state.Context, ((IWin32Window)state.Context).Handle));
        }

        public virtual bool IsChecked(TableStorageCommandState state)
        {
            return false;
        }

        public override bool IsChecked(object state)
        {
            return IsChecked((TableStorageCommandState)state);
        }

        public override bool IsEnabled(object state)
        {
            return IsEnabled((TableStorageCommandState)state);
        }

        public override void Execute(object state)
        {
            Execute((TableStorageCommandState)state);
        }
    }

    internal class RibbonTableStorageDeleteEntitiesCommand : RibbonTableStorageContextCommand
    {
        /// <summary>
        /// A batch is flushed once it holds this many entities; the value is also the scale of the
        /// progress percentage in DeleteEntities.
        /// </summary>
        public const int MaxBatchEntities = 100;

        /// <summary>
        /// The command is off for secondary endpoints and when no entities are present.
        /// </summary>
        public override bool IsEnabled(TableStorageCommandState state)
        {
            if (AccountHelper.IsSecondaryEndpoint(GetAccount(state)))
                return false;

            return state.Entities != null && state.Entities.Length > 0;
        }

        public override void Execute(TableStorageCommandState state)
        {
            // Repeats the enabled check so a direct call cannot bypass it.
            if (!IsEnabled(state))
                return;

            ((IWaitCursor)state.Context).SetWaitCursor(true);
            try
            {
                int[] selected = GetInstance<TableManager>(state.Context).SelectedRows;

                IStorageAccount account = ((ITableForm)state.Context).Account;
                string tableName = ((ITableForm)state.Context).TableName;

                // Descending order lets rows be removed by index without shifting pending ones;
                // for selection {2,5}, removing 5 then 2 works, while removing 2 first would move
                // row 5 to 4.
                DeleteEntities(account, tableName, selected.OrderByDescending(x => x).ToArray(), state);
            }
            finally
            {
                ((IWaitCursor)state.Context).SetWaitCursor(false);
            }
        }

        /// <summary>
        /// Tries one batch delete; if it throws, every entity is deleted on its own with ETag "*"
        /// in parallel, and failed deletes are silently dropped. The callback runs only for indexes
        /// that were deleted.
        /// </summary>
        private void DeleteBatch(IStorageAccount account, string tableName, List<KeyValuePair<TableEntity, int>> batch, Action<int> callback)
        {
            try
            {
                new TableContext(account).DeleteBatch(tableName, batch.Select(x => x.Key));
                foreach (KeyValuePair<TableEntity, int> item in batch)
                {
                    callback(item.Value);
                }
            }
            catch (Exception)
            {
                ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };
                List<int> deleted = new List<int>();
                Parallel.ForEach(batch, options, item =>
                {
                    try
                    {
                        new TableContext(account).DeleteEntity(tableName, item.Key, "*");
                        // List<int> is not thread-safe, so the parallel workers lock before
                        // adding.
                        lock (deleted)
                        {
                            deleted.Add(item.Value);
                        }
                    }
                    catch
                    {
                    }
                });
                // Parallel completion order is arbitrary, so indexes are re-sorted descending to
                // keep row removal safe.
                foreach (int index in deleted.OrderByDescending(x => x))
                {
                    callback(index);
                }
            }
        }

        private void DeleteEntities(IStorageAccount account, string tableName, int[] idxs, TableStorageCommandState state)
        {
            // Captured here so the background task can marshal dialog and list updates back to
            // this context.
            SynchronizationContext context = SynchronizationContext.Current;

            TableManager tableMgr = GetInstance<TableManager>(state.Context);
            var dialog = new OperationsProgressDialog
                             {
                                 Action = OperationAction.DeleteEntities,
                                 Mode = OperationMode.Query,
                                 SourcePath = string.Format("{0}:{1}", account, tableName),
                                 DisplaysTargetPath = false,
                                 TotalCount = (ulong)idxs.Length
                             };
            dialog.ResetTimer();

            dialog.ShowDialog(GetOwner(state));

            CancellationTokenSource token = new CancellationTokenSource();
            // Suspended so each RemoveAt does not refresh the bound view; the continuation
            // restores notifications and resets the bindings.
            tableMgr.Entities.RaiseListChangedEvents = false;
            Task.Factory.StartNew(() =>
            {
                // Send blocks the worker until the user answers; any answer but Yes cancels before
                // anything is deleted.
                context.Send(new SendOrPostCallback(_ =>
                {
                    if (TaskDialogMessageBox.Show(dialog.Handle, Resources.ReallyDeleteEntities, Resources.TableXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        token.Cancel();
                    }

                }), null);

                if (token.IsCancellationRequested)
                    return;
                
                context.Send(new SendOrPostCallback(_ =>
                {
                    dialog.Mode = OperationMode.Operation;
                    dialog.ShowsTimeRemaining = true;
                    dialog.TotalValue = 100;
                    dialog.ItemPath = Resources.DeletingEntities;
                }), null);

                // Holds the partition key of the last entity added to the current batch.
                string partitionKey = null;

                List<KeyValuePair<TableEntity, int>> batchCache = new List<KeyValuePair<TableEntity, int>>();
                // Removal is posted asynchronously; the bounds check skips indexes no longer in
                // the list.
                Action<int> callback = (int index) =>
                {
                    context.Post(new SendOrPostCallback(_ =>
                    {
                        if (index >= 0 && index < tableMgr.Entities.Count)
                        {
                            tableMgr.Entities.RemoveAt(index);
                            tableMgr.RemoveCached(index);
                        }

                    }), null);
                };

                // A batch is flushed when it is full or when the next entity's key differs from
                // the previous one. Keys A,A,B give batch [A,A] at B, then [B] in the final flush.
                // Only adjacent rows in descending order share a batch.
                for (int i = 0; i < idxs.Length; i++)
                {
                    TableEntity entity = tableMgr.Entities[idxs[i]];
                    
                    bool emptyFull = batchCache.Count == MaxBatchEntities;
                    bool changePartition = batchCache.Count > 0 && !string.Equals(partitionKey, entity.PartitionKey, StringComparison.CurrentCulture);

                    if (emptyFull || changePartition)
                    {
                        if (token.IsCancellationRequested)
                            return;

                        DeleteBatch(account, tableName, batchCache, callback);
                        // The count is read before Clear; Send runs synchronously, so the lambda
                        // sees this count and the current i.
                        var rows = batchCache.Count;
                        context.Send(new SendOrPostCallback(_ =>
                                                                {
                                                                    dialog.Count += (ulong)rows;
                                                                    // Percent of entities walked so far: i = 150 of 300
                                                                    // gives 150 * 100 / 300 = 50.
                                                                    dialog.Value = (ulong)(i * RibbonTableStorageDeleteEntitiesCommand.MaxBatchEntities / idxs.Length);
                                                                    // A cancel from the dialog takes effect at the next
                                                                    // flush check, so the batch just deleted stays
                                                                    // deleted.
                                                                    if (dialog.IsCancelled)
                                                                    {
                                                                        token.Cancel();
                                                                    }
                                                                }), null);
                        batchCache.Clear();
                        
                    }
                    batchCache.Add(new KeyValuePair<TableEntity, int>(entity, idxs[i]));
                    partitionKey = entity.PartitionKey;
                }

                // Flushes the last partial batch unless cancellation was requested.
                if (batchCache.Count > 0)
                {
                    if (token.IsCancellationRequested)
                        return;

                    DeleteBatch(account, tableName, batchCache, callback);
                }

                // Marks the progress complete once every batch is done.
                context.Post(new SendOrPostCallback(_ =>
                {
                    dialog.Value = 100;
                }), null);

            }, token.Token).ContinueWith(
            e =>
            {
                ((IWaitCursor)state.Context).SetWaitCursor(true);
                try
                {
                    // The continuation runs on the captured context after the task completes or
                    // returns early. It clears the selection, re-enables notifications and resets
                    // bindings so the view shows all removals.
                    tableMgr.ClearSelection();
                    tableMgr.Entities.RaiseListChangedEvents = true;
                    tableMgr.Entities.ResetBindings();
                }
                finally
                {
                    ((IWaitCursor)state.Context).SetWaitCursor(false);
                }
                // The dialog is closed and disposed only after the list is refreshed.
                dialog.CloseDialog();
                dialog.Dispose();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
