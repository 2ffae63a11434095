/*
 * Changes the storage class of the selected S3 objects, or of every object found under the
 * selected folders, buckets or the parent, to S3StorageClass.Reduced while a progress dialog shows
 * counts and allows cancelling. CanExecute gates the command, and ExecuteAsync checks it again
 * before acting. On a background task, ExecuteAsync asks for confirmation, discovers the work
 * items and then updates each object in parallel. Every UI access goes through the captured
 * SynchronizationContext with Send. One CancellationTokenSource is shared by the confirmation, the
 * dialog's cancel button and the error prompts.
 */
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Commands;
    using TalraRo.CloudXplorer.Common.Interop;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Common.UI;
    using System;
    using System.Threading.Tasks;

    internal class ReducedRedandancyStorageClassCommand : CommandBase
    {
        /// <summary>
        /// Only the first item's account is checked for read-only. A selection containing any
        /// ObjectItem is refused if any object is Glacier or a ghost, and otherwise allowed without
        /// looking at the parent. Selections with no ObjectItem, and empty selections, fall through
        /// to the parent's read-only check.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state.Items != null && state.Items.Length > 0)
            {
                if (state.Items[0] != null && state.Items[0].StorageAccount.IsReadOnly)
                    return false;
                if (state.Items.Any(x => x is ObjectItem))
                {
                    if (state.Items.OfType<ObjectItem>().Any(x => x.Object.Properties.StorageClass == S3StorageClass.Glacier))
                        return false;
                    if (state.Items.OfType<ObjectItem>().Any(x => x.IsGhost))
                        return false;
                    return true;
                }
            }
            return state.Parent != null && !state.Parent.StorageAccount.IsReadOnly;
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            if (!CanExecute(state))
                return;
            // With nothing selected, the parent becomes the single item to process. The source is
            // the parent of the first item, and it anchors the displayed and relative paths.
            var items = state.Items?.Length > 0 ? state.Items : new[] { state.Parent };
            var source = items[0].GetParent();
            var context = SynchronizationContext.Current;
            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.ApplyingAttributes,
                Mode = OperationMode.Run,
                ShowsTimeRemaining = false,
                EstimatesTimeRemaining = false,
                DisplaysTargetPath = false,
                SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3).GetAbsolutePath(source))
            };
            dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));
            var handleRef = dialog.HandleRef;
            var token = new System.Threading.CancellationTokenSource();
            try
            {
                await Task.Run(async () => {
                    // Send blocks the background task until the user answers. Any answer other
                    // than Yes cancels the token, so the check that follows throws and the catch
                    // treats it as a silent cancellation.
                    context.Send(_ =>
                    {
                        string message;
                        // Only buckets selected gives the bucket prompt; any folder gives the
                        // folders prompt; otherwise the objects prompt is used.
                        if (items.All(y => y is BucketItem))
                            message = Properties.Resources.ChangeStorageClassBucket;
                        else if (items.Any(y => y is FolderItem))
                            message = Properties.Resources.ChangeStorageClassFoldersAndObjects;
                        else
                            message = Properties.Resources.ChangeStorageClassObjects;

                        if (TaskDialogMessageBox.Show(dialog.Handle, message, Properties.Resources.CloudXplorer,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            token.Cancel();
                    }, null);
                    token.Token.ThrowIfCancellationRequested();
                    var inventory = new S3StorageManager();
                    // Discovery expands containers and skips placeholders. Its callback adds each
                    // increment to the dialog totals on the UI thread and turns a cancel in the
                    // dialog into a token cancel.
                    var workItems = await inventory.DiscoverAsync(handleRef, items, ListBehavior.ExpandContainers | ListBehavior.SkipPlaceholders, token.Token,
                    (inc, incSize) =>
                    {
                        context.Send((_) =>
                        {
                            dialog.TotalCount += inc;
                            dialog.TotalSize += incSize;
                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);
                    });
                    token.Token.ThrowIfCancellationRequested();
                    // Entries that are not ObjectItem are skipped and never advance the dialog's
                    // Value.
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, async idx =>
                    {
                        ObjectItem item = workItems[idx] as ObjectItem;
                        if (item != null)
                        {
                            context.Send(_ =>
                            {
                                // Paths under a bucket or account source are labelled with the
                                // Root resource. Any other source shows its name shortened by
                                // FormatEllipsis with 10.
                                dialog.ItemPath = string.Format("{0}:{1}", (((source is BucketItem) || (source is AccountItem)) ? Properties.Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10)),
                                    inventory.GetRelativePath(item, source));
                                ++dialog.Value;
                                if (dialog.IsCancelled)
                                    token.Cancel();
                            }, null);
                            token.Token.ThrowIfCancellationRequested();
                            try
                            {
                                await item.Object.ChangeStorageClassAsync(S3StorageClass.Reduced);
                                // Listeners are notified only after the change succeeds.
                                Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemChanged, item);
                            }
                            catch (Amazon.S3.AmazonS3Exception exc)
                            {
                                // The lock lets only one parallel worker at a time post an error
                                // prompt, so dialogs from concurrent failures do not stack.
                                lock (context)
                                {
                                    context.Send(_ =>
                                    {
                                        // After a cancel, later failures are not reported.
                                        if (token.IsCancellationRequested)
                                            return;
                                        // The choice depends on how many items were selected, not
                                        // on how many objects were found. Several selected items
                                        // give a Yes/No prompt where No cancels the run. A single
                                        // selection, even one folder with many objects, gives an
                                        // OK prompt and processing goes on.
                                        if (items.Length > 1)
                                        {
                                            if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Properties.Error.Continue, Helpers.ExceptionHelper.GetExceptionMessage(exc), item.GetRelativePath(source)), Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                                token.Cancel();
                                        }
                                        else
                                        {
                                            TaskDialogMessageBox.Show(dialog.Handle, string.Format(Properties.Error.GeneralError, Helpers.ExceptionHelper.GetExceptionMessage(exc), item.GetRelativePath(source)), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    }, null);
                                }
                            }
                        }
                    }, token.Token);
                }, token.Token);
            }
            catch (Exception ex)
            {
                // Cancellations raised by the token are swallowed. Other exceptions, including
                // non-S3 failures from the workers, are shown against the main window.
                if (!Helpers.ExceptionHelper.IsCanceled(ex))
                {
                    TaskDialogMessageBox.Show(new Win32Window(ApplicationHelper.HandleRef), 
                        Helpers.ExceptionHelper.GetExceptionMessage(ex), 
                        Properties.Resources.CloudXplorer, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Runs on success, cancel or error, so the progress dialog is always closed and
                // released.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }
    }
}
