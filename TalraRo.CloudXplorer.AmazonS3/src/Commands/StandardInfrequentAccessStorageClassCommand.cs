/*
 * Sets the storage class of S3 objects to StandardInfrequentAccess while a progress dialog runs.
 * The objects are the selected ones, plus every object under selected folders or buckets.
 * ExecuteAsync asks for confirmation on the UI thread, expands the selection with
 * S3StorageManager.DiscoverAsync, then changes each discovered object in parallel. Every dialog
 * update goes back through the captured SynchronizationContext. One CancellationTokenSource is
 * shared by the confirmation, the dialog's cancel state and the per-object error prompts, so any
 * of them stops the remaining work. Canceled runs end without a message, other failures show an
 * error box, and the finally block closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Amazon.S3;
using S3StorageClass = TalraRo.CloudXplorer.AmazonS3.Infrastructure.S3StorageClass;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    internal class StandardInfrequentAccessStorageClassCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state.Items != null && state.Items.Length > 0)
            {
                // Only the first item's storage account is checked for being read-only.
                if (state.Items[0] != null && state.Items[0].StorageAccount.IsReadOnly)
                {
                    return false;
                }

                if (state.Items.Any(x => x is ObjectItem))
                {
                    // One Glacier object in the selection disables the whole command.
                    if (state.Items.OfType<ObjectItem>().Any(x => x.Object.Properties.StorageClass == S3StorageClass.Glacier))
                    {
                        return false;
                    }

                    // Cannot run when ghosts are present.
                    if (state.Items.OfType<ObjectItem>().Any(x => x.IsGhost))
                    {
                        return false;
                    }

                    return true;
                }
            }

            // Reached with an empty selection or one holding no ObjectItem, such as buckets or
            // folders only; then the parent decides.
            return state.Parent != null && !state.Parent.StorageAccount.IsReadOnly;
        }

        public async override Task ExecuteAsync(CommandState state)
        {
            if (this.CanExecute(state))
            {
                // With nothing selected, the parent becomes the single item to process.
                var items = state.Items != null && state.Items.Length > 0 ? state.Items : new[] { state.Parent };

                // The parent of the first item is the base for every path shown in the dialog and
                // in error messages.
                ICloudItem source = items[0].GetParent();

                // Captured on the UI thread before Task.Run. Background code uses it to run dialog
                // updates and prompts there; Send blocks until the callback finishes.
                SynchronizationContext context = SynchronizationContext.Current;

                var dialog = new OperationsProgressDialog
                {
                    Action = OperationAction.ApplyingAttributes,
                    Mode = OperationMode.Run
                };

                dialog.ShowsTimeRemaining = dialog.EstimatesTimeRemaining = dialog.DisplaysTargetPath = false;
                dialog.SourcePath = String.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3).GetAbsolutePath(source));

                dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));

                // The dialog's handle is passed to DiscoverAsync.
                HandleRef handle = dialog.HandleRef;

                var token = new CancellationTokenSource();

                try
                {
                    await Task.Run(async () =>
                    {
                        SendOrPostCallback callback = delegate
                        {
                            string action;

                            // The prompt text depends on the selection: all buckets, then any
                            // folder, otherwise objects only.
                            if (items.All(y => y is BucketItem))
                            {
                                action = Resources.ChangeStorageClassBucket;
                            }
                            else if (items.Any(y => y is FolderItem))
                            {
                                action = Resources.ChangeStorageClassFoldersAndObjects;
                            }
                            else
                            {
                                action = Resources.ChangeStorageClassObjects;
                            }

                            if (TaskDialogMessageBox.Show(dialog.Handle, action, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            {
                                token.Cancel();
                            }
                        };
                        // The worker waits here for the user's answer. Any answer but Yes cancels
                        // the token, and the check after the progress setup then throws before
                        // discovery starts.
                        context.Send(callback, null);

                        // DiscoverAsync reports counts and sizes found as increments. These are
                        // added to the dialog totals, and the dialog's cancel state is polled on
                        // each report.
                        var progress = new Action<ulong, ulong>((inc, incSize) =>
                        {
                            context.Send(delegate
                            {
                                dialog.TotalCount += inc;
                                dialog.TotalSize += incSize;

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);
                        });

                        token.Token.ThrowIfCancellationRequested();

                        // Containers are expanded into their contents and placeholders are
                        // skipped, so workItems can still mix object and non-object items.
                        List<ICloudItem> workItems = await new S3StorageManager().DiscoverAsync(handle, items, ListBehavior.ExpandContainers | ListBehavior.SkipPlaceholders, token.Token, progress);

                        token.Token.ThrowIfCancellationRequested();

                        // Iterates indices over workItems with TaskHelper.Dop as the degree of
                        // parallelism. Entries that are not ObjectItem are skipped.
                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, async idx =>
                        {
                            var item = workItems[idx] as ObjectItem;

                            if (item != null)
                            {
                                context.Send(delegate
                                {
                                    // The prefix is Root when the source is a bucket or account;
                                    // otherwise it is the source name shortened by FormatEllipsis
                                    // with a limit of 10.
                                    dialog.ItemPath = String.Format("{0}:{1}", source is BucketItem || source is AccountItem ? Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10), new S3StorageManager().GetRelativePath(item, source));
                                    dialog.Value += 1;

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);

                                // Checked after the UI update, so a cancel seen there stops this
                                // object before its request is sent.
                                token.Token.ThrowIfCancellationRequested();

                                try
                                {
                                    await item.Object.ChangeStorageClassAsync(S3StorageClass.StandardInfrequentAccess);

                                    NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, item);
                                }
                                catch (AmazonS3Exception exc)
                                {
                                    // Locking on the shared context lets only one worker at a time
                                    // raise an error prompt. The others wait, and once the user
                                    // has canceled they return without prompting.
                                    lock (context)
                                    {
                                        SendOrPostCallback callback2 = delegate
                                        {
                                            if (token.IsCancellationRequested)
                                            {
                                                return;
                                            }

                                            // The choice depends on how many items were selected,
                                            // not how many objects were discovered. A single
                                            // selected folder with many objects gets an OK-only
                                            // message, and the loop carries on.
                                            if (items.Length > 1)
                                            {
                                                if (TaskDialogMessageBox.Show(dialog.Handle, String.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(exc), item.GetRelativePath(source)), Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                                {
                                                    token.Cancel();
                                                }
                                            }
                                            else
                                            {
                                                TaskDialogMessageBox.Show(dialog.Handle, String.Format(Error.GeneralError, ExceptionHelper.GetExceptionMessage(exc), item.GetRelativePath(source)), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }
                                        };
                                        context.Send(callback2, null);
                                    }
                                }
                            }
                        }, token.Token);
                    }, token.Token);
                }
                catch (Exception e)
                {
                    // Cancellations, including those thrown by ThrowIfCancellationRequested or
                    // wrapped by the SDK, close the dialog silently.
                    if (!ExceptionHelper.IsCanceled(e))
                    {
                        TaskDialogMessageBox.Show(new Win32Window(ApplicationHelper.HandleRef), ExceptionHelper.GetExceptionMessage(e), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    // The token is disposed before the dialog is closed and disposed.
                    token.Dispose();

                    dialog.CloseDialog();
                    dialog.Dispose();
                }
            }
        }
    }
}
