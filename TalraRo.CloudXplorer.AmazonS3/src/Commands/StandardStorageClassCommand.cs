/*
 * Changes the storage class of selected S3 objects, or of every object under selected folders,
 * buckets or the current container, to Standard. CanExecute allows the command only for a writable
 * account and only when no selected object is Glacier or a ghost. ExecuteAsync shows a progress
 * dialog, asks for confirmation, discovers the affected objects and then changes them in parallel
 * on a background task. Dialog updates and message boxes from that task go back through the
 * captured synchronization context with Send. One CancellationTokenSource is shared by the
 * confirmation, discovery, per-object and error paths, so cancelling at any of them stops the
 * remaining work.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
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
    internal class StandardStorageClassCommand:CommandBase
    {
        /// <summary>
        /// A non-empty selection with no ObjectItem, such as two folders, skips the object checks
        /// and falls through to the parent test. It is allowed only when the parent exists and is
        /// writable.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if(state.Items != null && state.Items.Length > 0)
            {
                // Only the first item's account is consulted for the whole selection.
                if(state.Items[0] != null && state.Items[0].StorageAccount.IsReadOnly)
                {
                    return false;
                }

                if(state.Items.Any(x => x is ObjectItem))
                {
                    // A single Glacier object disables the command for the entire selection.
                    if(state.Items.OfType<ObjectItem>().Any(x => x.Object.Properties.StorageClass == S3StorageClass.Glacier))
                    {
                        return false;
                    }

                    if(state.Items.OfType<ObjectItem>().Any(x => x.IsGhost))
                    {
                        return false;
                    }

                    return true;
                }
            }

            return state.Parent != null && !state.Parent.StorageAccount.IsReadOnly;
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            // Repeats the enablement check before any dialog is shown.
            if(!CanExecute(state))
                return;

            // Captured on the calling thread; Send later runs delegates synchronously on it, so
            // the background task blocks until each UI step finishes.
            var context = SynchronizationContext.Current;
            // With nothing selected, the parent container becomes the only work item, so
            // everything beneath it is processed.
            var items = state.Items != null && state.Items.Length > 0 ? state.Items : new ICloudItem[] { state.Parent };
            // The first item's parent is the base for the dialog's source path and for every
            // relative path shown later.
            var source = items[0].GetParent();

            var dialog = new OperationsProgressDialog
            {
                ShowsTimeRemaining = false,
                EstimatesTimeRemaining = false,
                DisplaysTargetPath = false,
                Action = OperationAction.ApplyingAttributes,
                Mode = OperationMode.Run,
                SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3).GetAbsolutePath(source))
            };

            dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));
            var handleRef = dialog.HandleRef;

            using(var token = new CancellationTokenSource())
            {
                try
                {
                    await Task.Run(async () =>
                    {
                        // The confirmation text depends on the selection: if every item is a
                        // bucket, the bucket message is used; otherwise any folder selects the
                        // folders-and-objects message; otherwise the objects message. Answering
                        // anything but Yes cancels the token, and the check that follows then
                        // throws.
                        context.Send(_ =>
                            {
                                var changeMessage = items.All(y => y is BucketItem)
                                                        ? Resources.ChangeStorageClassBucket
                                                        : items.Any(y => y is FolderItem)
                                                            ? Resources.ChangeStorageClassFoldersAndObjects
                                                            : Resources.ChangeStorageClassObjects;

                                var result = TaskDialogMessageBox.Show(dialog.Handle, changeMessage, Resources.CloudXplorer,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                if(result != DialogResult.Yes)
                                {
                                    token.Cancel();
                                }
                            }, null);

                        token.Token.ThrowIfCancellationRequested();

                        // Containers are expanded and placeholders skipped. Each callback adds its
                        // count and size increments to the dialog totals and turns a cancel in the
                        // dialog into cancellation of the token.
                        var workItems = await new S3StorageManager().DiscoverAsync(handleRef, items, ListBehavior.ExpandContainers | ListBehavior.SkipPlaceholders, token.Token,
                          (inc, incSize) => context.Send(_ =>
                          {
                              dialog.TotalCount += inc;
                              dialog.TotalSize += incSize;

                              if(dialog.IsCancelled)
                              {
                                  token.Cancel();
                              }
                          }, null));

                        token.Token.ThrowIfCancellationRequested();

                        // Work items are addressed by index; any entry that is not an ObjectItem
                        // is skipped without a progress update.
                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, async idx =>
                        {
                            var item = workItems[idx] as ObjectItem;

                            if(item != null)
                            {
                                context.Send(_ =>
                                {
                                    // When the source is a bucket or account, the Root label is
                                    // shown; otherwise the source name is shortened with
                                    // FormatEllipsis(10) before the relative path.
                                    dialog.ItemPath = string.Format("{0}:{1}", source is BucketItem || source is AccountItem ? Resources.Root : source.Name.FormatEllipsis(10),
                                                                    new S3StorageManager().GetRelativePath(item, source));

                                    // Counts objects as they start, before their change has
                                    // completed.
                                    dialog.Value++;

                                    if(dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);

                                token.Token.ThrowIfCancellationRequested();

                                try
                                {
                                    await item.Object.ChangeStorageClassAsync(S3StorageClass.Standard);

                                    // Only a successful change raises the ItemChanged
                                    // notification.
                                    NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, item);
                                }
                                catch(Amazon.S3.AmazonS3Exception exc)
                                {
                                    // Locking the shared context makes the parallel workers handle
                                    // errors one at a time, so error prompts appear in turn.
                                    lock(context)
                                    {
                                        context.Send(_ =>
                                        {
                                            // Once cancellation is requested, later failures are
                                            // dropped without a prompt.
                                            if(token.IsCancellationRequested)
                                                return;

                                            // ReSharper disable AccessToModifiedClosure
                                            if(items.Length > 1)
                                            {
                                                // This test uses the number of selected items, not
                                                // the number of discovered objects. With several
                                                // selected items, the user may continue, and No
                                                // cancels all remaining work.
                                                var result = TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(exc),
                                                                                                                 item.GetRelativePath(source)), Resources.CloudXplorer,
                                                                                       MessageBoxButtons.YesNo, MessageBoxIcon.Error);

                                                if(result != DialogResult.Yes)
                                                {
                                                    token.Cancel();
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                // With a single selected item, including one folder
                                                // holding many objects, the error is only reported
                                                // and processing continues.
                                                TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.GeneralError, ExceptionHelper.GetExceptionMessage(exc),
                                                                                                       item.GetRelativePath(source)),
                                                                          Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }
                                        // ReSharper restore AccessToModifiedClosure
                                        }, null);
                                    }
                                }
                            }
                        }, token.Token);
                    }, token.Token);
                }
                catch(Exception exc)
                {
                    // Failures other than cancellation are shown against the main application
                    // window, not the progress dialog.
                    if(!ExceptionHelper.IsCanceled(exc))
                    {
                        TaskDialogMessageBox.Show(new Win32Window(ApplicationHelper.HandleRef), ExceptionHelper.GetExceptionMessage(exc), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    // The dialog is closed and disposed on every exit path, including a declined
                    // confirmation, a cancel or a failure.
                    dialog.CloseDialog();
                    dialog.Dispose();
                }
            }
        }
    }
}
