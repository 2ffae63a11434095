/*
 * Restores archived S3 objects to readable storage. CanExecute allows the command only for a
 * writable account when every selected item is a Glacier-class object or a folder. ExecuteAsync
 * re-checks this, shows a progress dialog and asks for confirmation. It then expands folders into
 * their objects and sends a restore request for each Glacier object in parallel. All UI work is
 * marshalled to the captured synchronization context with Send, and one CancellationTokenSource
 * links the confirmation answer, the dialog's cancel state and the worker loop. A failure on one
 * object is reported and the loop moves on; any other failure ends the run.
 */
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    class RecoverCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null || state.Items.Length == 0)
            {
                return false;
            }

            // Read-only status comes from the first item's account alone, and the check is skipped
            // when that item is null.
            if (state.Items[0] != null && state.Items[0].StorageAccount.IsReadOnly)
            {
                return false;
            }

            // A null item fails both casts and makes the result false. Folders pass whatever they
            // contain; non-Glacier objects inside them are filtered out later, before restore.
            return state.Items.All(x =>
            {
                var blob = x as ObjectItem;
                if (blob != null)
                {
                    return blob.Object.Properties.StorageClass == S3StorageClass.Glacier;
                }
                
                var folder = x as ICloudFolderItem;
                return folder != null;
            });
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            // Repeats the gate because the selection may have changed since the command was
            // enabled.
            if (!CanExecute(state))
            {
                return;
            }

            var items = state.Items;
            // The first item's parent is the base for the dialog's source path and for every
            // relative path shown or reported below.
            var source = items[0].GetParent();
            // Captured on the calling UI thread before Task.Run, so the background work can
            // marshal dialog updates back to it.
            var context = SynchronizationContext.Current;

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Copying,
                Mode = OperationMode.Run,
                ShowsTimeRemaining = false,
                EstimatesTimeRemaining = false,
                DisplaysTargetPath = false,
                SourcePath = string.Format(
                    "{0}:{1}",
                    source.StorageAccount.AccountInfo,
                    IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3).GetAbsolutePath(source))
            };

            dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));
            var handleRef = dialog.HandleRef;

            var token = new CancellationTokenSource();

            try
            {
                async Task DoWork()
                {
                    // Send blocks the worker until the user answers. Choosing No cancels the
                    // token, and the check below then raises OperationCanceledException, which the
                    // outer catch filters out through IsCanceled.
                    context.Send(_ =>
                    {
                        if (TaskDialogMessageBox.Show(
                                dialog.Handle,
                                Resources.RestoreObjects,
                                Resources.CloudXplorer,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) !=
                            DialogResult.Yes)
                        {
                            token.Cancel();
                        }
                    }, null);

                    token.Token.ThrowIfCancellationRequested();

                    // Folders are expanded into the items they contain, and placeholders are
                    // skipped. Each progress callback adds to the dialog totals: callbacks of (3,
                    // 1024) and then (2, 512) give TotalCount 5 and TotalSize 1536.
                    var workItems = await new S3StorageManager().DiscoverAsync(
                        handleRef,
                        items,
                        ListBehavior.ExpandContainers | ListBehavior.SkipPlaceholders,
                        token.Token,
                        (inc, incSize) => context.Send(_ =>
                        {
                            dialog.TotalCount += inc;
                            dialog.TotalSize += incSize;

                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null));

                    token.Token.ThrowIfCancellationRequested();

                    // Iterates over indices into the discovered list, with the degree of
                    // parallelism set by TaskHelper.Dop.
                    await ParallelHelper.ForEachAsync(
                        Enumerable.Range(0, workItems.Count),
                        TaskHelper.Dop,
                        async idx =>
                        {
                            // Discovered entries that are not objects are skipped without touching
                            // the counter.
                            var item = workItems[idx] as ObjectItem;
                            if (item == null)
                            {
                                return;
                            }

                            context.Send(
                                _ =>
                                {
                                    // The prefix is Root when the source is a bucket or an
                                    // account; otherwise it is the source name shortened by
                                    // FormatEllipsis(10).
                                    dialog.ItemPath = string.Format(
                                        "{0}:{1}",
                                        source is BucketItem || source is AccountItem
                                            ? Resources.Root
                                            : source.Name.FormatEllipsis(10),
                                        new S3StorageManager().GetRelativePath(item, source));
                                    // Counted before the restore, so Value tracks items attempted,
                                    // including those that fail or are not Glacier.
                                    dialog.Value++;

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                            {
                                // Checked again because objects found inside expanded folders can
                                // have any storage class.
                                if (item.Object.Properties.StorageClass == S3StorageClass.Glacier)
                                {
                                    await item.Object.RestoreArchivedAsync();
                                }
                            }
                            catch (Exception exc)
                            {
                                // The lock keeps parallel failures from stacking error boxes. The
                                // exception message is used as a format string, with the item's
                                // relative path as argument {0}.
                                lock (context)
                                {
                                    context.Send(
                                        _ =>
                                        {
                                            TaskDialogMessageBox.Show(
                                                dialog.Handle,
                                                string.Format(
                                                    exc.GetExceptionMessage(),
                                                    item.GetRelativePath(source)),
                                                Resources.CloudXplorer,
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                                        }, null);
                                }
                            }
                        },
                        token.Token);
                }

                // Runs on the thread pool, because the synchronous Send calls need the UI thread
                // to stay free.
                await Task.Run(DoWork, token.Token);
            }
            catch (Exception exc)
            {
                if (!exc.IsCanceled())
                {
                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        exc.GetExceptionMessage(),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Runs on success, cancellation or error, so the token and the dialog are always
                // released.
                token.Dispose();

                dialog.CloseDialog();
                dialog.Dispose();
            }
        }
    }
}
