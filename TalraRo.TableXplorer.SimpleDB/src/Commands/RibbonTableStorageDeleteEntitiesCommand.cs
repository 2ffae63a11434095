/*
 * Deletes the selected table entities after the user confirms, showing progress in a dialog.
 * Execute sorts the selected row indexes highest first and hands them to DeleteEntities, which
 * runs the work on a background task. That task groups runs of adjacent rows into batches of at
 * most MaxBatchEntities and sends each to DeleteBatch, which removes every deleted row from the
 * bound list on the UI thread. List change events stay off for the whole run and are turned back
 * on, with the selection cleared, in a continuation that runs however the task ends.
 */
namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.Common.Interop;
    using TalraRo.TableXplorer.Common.Storage;
    using TalraRo.TableXplorer.Common.UI;
    using TalraRo.TableXplorer.SimpleDB.Infrastructure;

    /// <summary>
    /// Delete entities
    /// </summary>
    internal class RibbonTableStorageDeleteEntitiesCommand : RibbonTableStorageContextCommand
    {
        /// <summary>
        /// Maximum number of entities to delete within a batch
        /// </summary>
        public const int MaxBatchEntities = 25;

        /// <summary>
        /// Determines whether command is enabled
        /// </summary>
        public override bool IsEnabled(TableStorageCommandState state)
        {
            // The command is enabled only when the state carries at least one entity, and Execute
            // checks this again before doing anything.
            return (state.Entities != null) && (state.Entities.Length > 0);
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
                try
                {
                    // The rows to delete come from the table manager's selection, not from
                    // state.Entities.
                    var idxs = GetInstance<TableManager>(state.Context).SelectedRows;
                    var account = ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account;
                    var tableName = ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).TableName;

                    // Highest index first, so removing a row from the list never shifts the
                    // position of a row still waiting to be removed.
                    DeleteEntities(state, account, tableName,
                        idxs.OrderByDescending(x => x).ToArray());
                }
                finally
                {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
                }
            }
        }

        /// <summary>
        /// Sends one batch delete through a new TableContext and reports each row index through the
        /// callback. If the batch call throws, each entity is deleted on its own instead. An entity
        /// whose single delete also throws is skipped without a callback, so its row stays in the
        /// grid.
        /// </summary>
        private void DeleteBatch(TableStorageCommandState state, IStorageAccount account, string tableName,
            List<KeyValuePair<TableEntity, int>> batch, Action<int> callback)
        {
            var context = new TableContext(account);
            try
            {
                context.DeleteBatch(tableName, batch.Select(x => x.Key));
                foreach (var item in batch)
                {
                    callback(item.Value);
                }
            }
            catch (Exception)
            {
                // Fall back to deleting the entities one by one
                foreach (var item in batch)
                {
                    try
                    {
                        context.DeleteEntity(tableName, item.Key);
                        callback(item.Value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the callback so each deleted row is removed on the UI thread through Post. The
        /// bounds check skips an index that is no longer inside the current list, and RemoveCached
        /// is called alongside RemoveAt for the same index.
        /// </summary>
        private void DeleteBatch(TableStorageCommandState state, IStorageAccount account, string tableName,
            SynchronizationContext context, List<KeyValuePair<TableEntity, int>> batch)
        {
            DeleteBatch(state, account, tableName, batch, index =>
            {
                context.Post(_ =>
                {
                    var manager = GetInstance<TableManager>(state.Context);
                    if ((index >= 0) && (index < manager.Entities.Count))
                    {
                        manager.Entities.RemoveAt(index);
                        manager.RemoveCached(index);
                    }
                }, null);
            });
        }

        private void DeleteEntities(TableStorageCommandState state, IStorageAccount account, string tableName,
            int[] idxs)
        {
            // Captured on the calling UI thread so the background task below can Send and Post its
            // work back to it.
            var context = SynchronizationContext.Current;

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.StreamDelete,
                Mode = OperationMode.Preparing,
                SourcePath = String.Format("{0}:{1}", account, tableName),
                DisplaysTargetPath = false,
                TotalCount = (ulong)idxs.Length
            };

            dialog.ResetTimer();
            dialog.ShowDialog(GetOwner(state));

            var token = new CancellationTokenSource();

            // Kept off so each RemoveAt does not refresh the grid; the continuation turns it back
            // on and calls ResetBindings once.
            GetInstance<TableManager>(state.Context).Entities.RaiseListChangedEvents = false;

            Task.Factory.StartNew(() =>
            {
                // Send blocks the background task until the user answers, so the cancel flag is
                // already set when it is checked just below.
                context.Send(_ =>
                {
                    if (TaskDialogMessageBox.Show(dialog.Handle, Properties.Resources.ReallyDeleteEntities,
                            Properties.Resources.TableXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        // Returning from the task afterwards still runs the ContinueWith below,
                        // because it is registered without continuation options, so the cleanup is
                        // not skipped.
                        token.Cancel();
                    }
                }, null);

                if (token.IsCancellationRequested)
                {
                    return;
                }

                context.Send(_ =>
                {
                    dialog.Mode = OperationMode.Processing;
                    dialog.ShowsTimeRemaining = true;
                    dialog.TotalValue = 100uL;
                    dialog.ItemPath = Properties.Resources.DeletingEntities;
                }, null);

                var batch = new List<KeyValuePair<TableEntity, int>>();

                for (var i = 0; i < idxs.Length; i++)
                {
                    // Reading by index stays correct even after earlier posted removals, because
                    // those only removed higher indexes.
                    var entity = GetInstance<TableManager>(state.Context).Entities[idxs[i]];
                    // A batch is flushed when it reaches MaxBatchEntities or when the next
                    // entity's row is not the one just before the previous (the indexes run
                    // highest first), so each batch holds only consecutive rows.
                    if (batch.Count == MaxBatchEntities ||
                        (batch.Count > 0) && (idxs[i] != batch[batch.Count - 1].Value - 1))
                    {
                        // Checked before each flush, so a cancel from the dialog stops the work
                        // before the next batch and the pending batch is never deleted.
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }

                        var rows = batch.Count;
                        DeleteBatch(state, account, tableName, context, batch);
                        batch.Clear();

                        // Send is synchronous, so the lambda reads i before the loop moves on. For
                        // indexes 9,8,7,3,2 the flush at i=3 adds 3 to Count and sets Value to
                        // 3*100/5 = 60.
                        context.Send(_ =>
                        {
                            dialog.Count += (ulong)rows;
                            dialog.Value = (ulong)(i * 100 / idxs.Length);
                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);
                    }
                    batch.Add(new KeyValuePair<TableEntity, int>(entity, idxs[i]));
                }

                // Flushes the last run, which the loop never does because it flushes only when a
                // new index arrives.
                if (batch.Count > 0)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    DeleteBatch(state, account, tableName, context, batch);
                }

                // Posted rather than sent, so it is queued behind the row removals that
                // DeleteBatch posted earlier.
                context.Post(_ => dialog.Value = 100uL, null);
            }, token.Token).ContinueWith(_ =>
            {
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
                try
                {
                    GetInstance<TableManager>(state.Context).ClearSelection();
                    GetInstance<TableManager>(state.Context).Entities.RaiseListChangedEvents = true;
                    GetInstance<TableManager>(state.Context).Entities.ResetBindings();
                }
                finally
                {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
                }

                dialog.CloseDialog();
                dialog.Dispose();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
