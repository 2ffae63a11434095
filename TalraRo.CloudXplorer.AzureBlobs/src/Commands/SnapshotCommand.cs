/*
 * Creates one new snapshot of every blob under the selected items, or under the current container
 * when nothing is selected. CanExecute enables the command with the same rules as snapshot
 * deletion, and ExecuteAsync repeats that check before acting. ExecuteAsync shows a progress
 * dialog, expands containers into blobs on a worker task and calls CreateSnapshotAsync for each
 * blob in parallel. Progress and cancel requests travel through the captured UI synchronization
 * context and one shared CancellationTokenSource, and the dialog is closed in every outcome.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using Resources = TalraRo.CloudXplorer.AzureBlobs.Properties.Resources;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class SnapshotCommand : CommandBase
    {
        /// <summary>
        /// A read-only parent account disables the command before the selection is looked at.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state != null)
            {
                if (state.Parent != null)
                {
                    if (state.Parent.StorageAccount.IsReadOnly)
                        return false;
                    // A container parent is enough to enable the command, even with items
                    // selected.
                    if (state.Parent is ContainerItem)
                        return true;
                }
                // Only the first selected item decides the result; later items are not checked.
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
            // Re-checks the gate, so a null state or a read-only account returns before the dialog
            // appears.
            if (!CanExecute(state)) return;
            // Without any items the parent container is used as the only item, so the whole
            // container is snapshotted.
            var items = state.Items != null && state.Items.Length > 0 ? state.Items : new[] { state.Parent };
            var root = items[0].GetParent(); // we have to handle things on container level anyways
            // Captured on the calling thread so the worker can update the dialog synchronously
            // through Send.
            var context = SynchronizationContext.Current;
            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Copying,
                Mode = OperationMode.Run,
                ShowsTimeRemaining = false,
                EstimatesTimeRemaining = false,
                DisplaysTargetPath = false,
                SourcePath = string.Format("{0}:{1}", root.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AzureBlobs).GetAbsolutePath(root))
            };
            dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));
            var handleRef = dialog.HandleRef;
            var token = new CancellationTokenSource();
            // Each report blocks the worker until the UI thread adds inc to TotalCount; incSize is
            // not used.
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
                    // No confirmation is asked; discovery starts at once, and ExpandContainers
                    // replaces containers by their contents.
                    var workItems = await new StorageManager().DiscoverAsync(handleRef, items,
                        ListBehavior.ExpandContainers, token.Token, progress);
                    // A cancel during discovery stops the run before any snapshot is created.
                    token.Token.ThrowIfCancellationRequested();
                    // Anything thrown in the parallel phase is swallowed below, so a cancel or a
                    // failed blob ends the run with no message, and snapshots already made remain.
                    try
                    {
                        // Runs over indexes 0 to Count - 1 with TaskHelper.Dop workers at a time.
                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, async idx =>
                        {
                            // Non-blob entries are skipped without counting toward the dialog's
                            // Value.
                            var item = workItems[idx] as BlobItem;

                            if (item != null)
                            {
                                var src = item.GetParent();
                                context.Send(_ =>
                                {
                                    // Items directly under a container or account show
                                    // Resources.Root; otherwise the parent's name is shortened by
                                    // FormatEllipsis with a limit of 10 before the relative path.
                                    dialog.ItemPath = string.Format("{0}:{1}",
                                        src is ContainerItem || src is AccountItem ? Resources.Root : src.Name.FormatEllipsis(10),
                                        new StorageManager().GetRelativePath(item, src));
                                    dialog.Value++;
                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);
                                token.Token.ThrowIfCancellationRequested();
                                // No per-blob catch here: a failure leaves the loop and reaches
                                // the suppressing catch.
                                await item.Blob.CreateSnapshotAsync();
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
                // A cancellation ends silently; other errors are shown over the main window before
                // the finally block closes the dialog.
                if (!ExceptionHelper.IsCanceled(err))
                {
                    Common.TaskDialogMessageBox.Show(new Win32Window(ApplicationHelper.HandleRef),
                        err.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }
            finally
            {
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }
    }
}
