/*
 * Deletes every snapshot of the blobs under the selected items, or under the current container
 * when nothing is selected. CanExecute decides whether the command is offered, and ExecuteAsync
 * runs only after repeating that check. ExecuteAsync shows a progress dialog and asks for
 * confirmation on the UI thread. A worker task then expands containers into their blobs and, in
 * parallel, lists and deletes each blob's snapshots. One CancellationTokenSource is shared by the
 * confirmation prompt, the progress callbacks and the dialog's cancel button, and the dialog is
 * closed in every outcome.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.WindowsAzure.Storage;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using Resources = TalraRo.CloudXplorer.AzureBlobs.Properties.Resources;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class DeleteSnapshotsCommand : CommandBase
    {
        /// <summary>
        /// The read-only check on the parent comes first, so a read-only account disables the
        /// command even when items are selected.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state != null)
            {
                if (state.Parent != null)
                {
                    if (state.Parent.StorageAccount.IsReadOnly)
                        return false;
                    // A container parent enables the command whatever the selection holds.
                    if (state.Parent is ContainerItem)
                        return true;
                }
                // Only the first selected item is examined; the rest of the array is not inspected
                // here.
                if (state.Items != null && state.Items.Length > 0 && state.Items[0] != null)
                {
                    if (state.Items[0].StorageAccount.IsReadOnly)
                        return false;
                    if (state.Items[0] is AccountItem) // We don't want to do anything with Account items
                        return false;
                    return true;
                }
            }
            return false;
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            // Repeats the gate so that a null state or a read-only account returns before any
            // dialog is shown.
            if (!CanExecute(state)) return;
            // With no item array, or an empty one, the container itself becomes the single item, so
            // discovery walks the whole container.
            var items = state.Items != null && state.Items.Length > 0 ? state.Items : new[] { state.Parent };
            var root = items[0].GetParent(); // we have to handle things on container level anyways
            // Captured before Task.Run so the worker can marshal dialog updates back to this
            // thread with Send.
            var context = SynchronizationContext.Current;
            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Deleting,
                Mode = OperationMode.Run,
                ShowsTimeRemaining = false,
                EstimatesTimeRemaining = false,
                DisplaysTargetPath = false,
                SourcePath = string.Format("{0}:{1}", root.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AzureBlobs).GetAbsolutePath(root))
            };
            dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));
            // The shown dialog's handle is passed to discovery as its owner window.
            var handleRef = dialog.HandleRef;
            var token = new CancellationTokenSource();
            // Send is synchronous, so each progress report blocks the worker until the UI thread
            // has added inc to TotalCount; incSize is ignored.
            Action<ulong, ulong> progress = (inc, incSize) => context.Send(_ =>
            {
                dialog.TotalCount += inc;
                if (dialog.IsCancelled)
                {
                    token.Cancel();
                }
            }, null);
            try 
            {
                await Task.Run(async () =>
                {
                    // The prompt runs on the UI thread and is owned by the progress dialog; any
                    // answer other than Yes cancels the token.
                    context.Send(_ =>
                    {
                        var res = TaskDialogMessageBox.Show(dialog.Handle, string.Format(Resources.ReallyDeleteAllSnapshots, string.Join(", ", items.Select(i => i.Name))), Resources.CloudXplorer,
                                                  MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (res != System.Windows.Forms.DialogResult.Yes)
                        {
                            token.Cancel();
                        }
                    }, null);
                    // A declined prompt throws here and ends in the outer catch, which stays
                    // silent when ExceptionHelper.IsCanceled accepts the exception.
                    token.Token.ThrowIfCancellationRequested();
                    // ExpandContainers turns selected containers into their contents, and progress
                    // grows the dialog's TotalCount as entries are found.
                    var workItems = await new StorageManager().DiscoverAsync(handleRef, items,
                        ListBehavior.ExpandContainers, token.Token, progress);
                    token.Token.ThrowIfCancellationRequested();
                    // Every exception from the parallel phase, cancellation included, is swallowed
                    // below, so stopping midway ends like a normal run and snapshots already
                    // deleted stay deleted.
                    try
                    {
                        // Indexes 0 to Count - 1 are spread over TaskHelper.Dop concurrent
                        // workers, each reading its own entry from workItems.
                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, async idx =>
                        {
                            // Entries that aren't BlobItem are skipped and do not advance the
                            // dialog's Value.
                            var item = workItems[idx] as BlobItem;

                            if (item != null)
                            {
                                var src = item.GetParent();
                                context.Send(_ =>
                                {
                                    // A blob directly under a container or account shows
                                    // Resources.Root as its prefix; otherwise the parent's name is
                                    // shortened by FormatEllipsis with a limit of 10, followed by
                                    // the blob's path relative to that parent.
                                    dialog.ItemPath = string.Format("{0}:{1}",
                                        src is ContainerItem || src is AccountItem ? Resources.Root : src.Name.FormatEllipsis(10),
                                        new StorageManager().GetRelativePath(item, src));
                                    dialog.Value++;
                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);
                                // Checked after the UI update, so a cancel noticed there stops
                                // this blob before any service call.
                                token.Token.ThrowIfCancellationRequested();
                                try
                                {
                                    // Snapshots of one blob are deleted one after another; a
                                    // StorageException stops only that blob, and the other blobs
                                    // carry on.
                                    var snapshots = await item.Blob.ListSnapshotsAsync();
                                    foreach (var snapshot in snapshots)
                                        await item.Blob.DeleteSnapshotAsync(snapshot.Snapshot);
                                }
                                catch (StorageException)
                                {
                                }
                            }
                        }, token.Token);
                    }
                    catch (Exception)
                    {
                        // suppress, we don't want to do full rollback for this
                    }
                }, token.Token);
            }
            catch (Exception err)
            {
                // Errors other than cancellation are reported against the main application window;
                // the finally block still runs after the return.
                if (!ExceptionHelper.IsCanceled(err))
                {
                    Common.TaskDialogMessageBox.Show(new Win32Window(ApplicationHelper.HandleRef),
                        err.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }
            finally
            {
                // Runs on success, cancellation and error alike, closing and disposing the
                // progress dialog after the token.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }
    }
}
