/*
 * Sets the encryption of Amazon S3 objects to the method GetTargetEncryption returns (none here),
 * either for the selected objects or for every object under the selected buckets, the selected
 * folders or the current parent. It does this by copying each object onto itself. CanExecute gates
 * the command on writable accounts and on the objects' storage class and ghost state, and
 * ExecuteAsync checks it again before any work. ExecuteAsync asks for confirmation, expands the
 * selection into objects through S3StorageManager.DiscoverAsync, then processes those objects in
 * parallel, sending every progress update and prompt back through the captured
 * SynchronizationContext. One CancellationTokenSource stops all stages; the progress dialog's
 * cancel, a declined confirmation or a declined error prompt cancels it.
 */
namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    #region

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
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Command whose target encryption and confirmation texts come from two virtual members, so the
    /// discovery and copy loop in ExecuteAsync does not depend on which encryption they choose.
    /// </summary>
    class DecryptCommand : CommandBase
    {
        /// <summary>
        /// Returns false when the first item's account is read-only (only the first is checked), or
        /// when any selected object is in Glacier storage or is a ghost. A selection with at least
        /// one object and none of those cases returns true. A selection without objects, or no
        /// selection at all, falls through to the parent check at the end.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state.Items != null && state.Items.Length > 0)
            {
                if (state.Items[0] != null)
                {
                    if (state.Items[0].StorageAccount.IsReadOnly)
                    {
                        return false;
                    }
                }

                if (state.Items.Any(x => x is ObjectItem))
                {
                    if (state.Items.OfType<ObjectItem>().Any(x => x.Object.Properties.StorageClass == S3StorageClass.Glacier))
                    {                        
                        return false;
                    }

                    if (state.Items.OfType<ObjectItem>().Any(x => x.IsGhost))
                    {
                        return false;
                    }

                    return true;
                }
            }

            // can always decrypt folder
            return state.Parent != null && !state.Parent.StorageAccount.IsReadOnly;
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            // Nothing runs unless CanExecute passes for this same state; otherwise the method
            // returns without showing anything.
            if (this.CanExecute(state))
            {
                // Captured on the calling thread so worker code can run dialog updates and prompts
                // there; Send is synchronous, so each worker waits until its delegate has
                // finished.
                var context = SynchronizationContext.Current;
                // With no selection the parent container alone becomes the work item, so running
                // the command inside an open folder processes everything under that folder.
                var items = state.Items != null && state.Items.Length > 0 ? state.Items : new ICloudItem[] { state.Parent };
                // Paths shown in the dialog and in error messages are made relative to this parent
                // of the first item.
                var source = items[0].GetParent();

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
                // The handle is read after the dialog is shown and is passed to DiscoverAsync
                // below.
                var handleRef = dialog.HandleRef;

                // Shared by the confirmation, discovery, the parallel loop and the error prompts;
                // cancelling it at any of these points stops the rest.
                var token = new CancellationTokenSource();

                try
                {
                    // The cast picks the Task.Run overload for async delegates, so the awaited
                    // task completes only when the inner async work does, and its exceptions reach
                    // the catch below.
                    await Task.Run(
                            (Func<Task>)(async () =>
                            {
                                // Runs on the UI thread while the worker waits for the answer. A
                                // selection of buckets only uses the first text, a selection with
                                // any folder uses the second, and anything else uses the third. A
                                // decline cancels the token, and the check after this call then
                                // throws.
                                context.Send(
                                    _ =>
                                    {
                                        if (items.All(y => y is BucketItem))
                                        {
                                            if (
                                                TaskDialogMessageBox.Show(
                                                    dialog.Handle,
                                                    this.Confirmations[0],
                                                    Resources.CloudXplorer,
                                                    MessageBoxButtons.YesNo,
                                                    MessageBoxIcon.Question) != DialogResult.Yes)
                                            {
                                                token.Cancel();
                                            }
                                        }
                                        else 
                                            if (items.Any(y => y is FolderItem))
                                            {
                                                if (
                                                    TaskDialogMessageBox.Show(
                                                        dialog.Handle,
                                                        this.Confirmations[1],
                                                        Resources.CloudXplorer,
                                                        MessageBoxButtons.YesNo,
                                                        MessageBoxIcon.Question) != DialogResult.Yes)
                                                {
                                                    token.Cancel();
                                                }
                                            }
                                            else
                                            {
                                                if (
                                                    TaskDialogMessageBox.Show(
                                                        dialog.Handle,
                                                        this.Confirmations[2],
                                                        Resources.CloudXplorer,
                                                        MessageBoxButtons.YesNo,
                                                        MessageBoxIcon.Question) != DialogResult.Yes)
                                                {
                                                    token.Cancel();
                                                }
                                            }

                                        return;
                                    },
                                    null);

                                token.Token.ThrowIfCancellationRequested();

                                var provider = new S3StorageManager();
                            // Expands containers into their objects and skips placeholders; the
                            // result is copied into a list so the parallel loop can index it. The
                            // callback adds each reported count and size to the dialog totals and
                            // turns a dialog cancel into a token cancel, which stops discovery.
                            IList<ICloudItem> workItems =
                                (await
                                    provider.DiscoverAsync(
                                        handleRef,
                                        items,
                                        ListBehavior.ExpandContainers | ListBehavior.SkipPlaceholders,
                                        token.Token,
                                        (inc, incSize) => context.Send(
                                            _ =>
                                            {
                                                dialog.TotalCount += inc;
                                                dialog.TotalSize += incSize;

                                                if (dialog.IsCancelled)
                                                {
                                                    token.Cancel();
                                                }

                                                return;
                                            },
                                            null))).ToList();

                                // Stops before any copy if the user cancelled while discovery was
                                // running.
                                token.Token.ThrowIfCancellationRequested();

                                // Runs over indexes with TaskHelper.Dop as the concurrency, and
                                // the token is passed so that cancellation ends the loop.
                                await ParallelHelper.ForEachAsync(
                                    Enumerable.Range(0, workItems.Count),
                                    TaskHelper.Dop,
                                    async idx =>
                                    {
                                        // Entries that are not ObjectItem are skipped and do not
                                        // advance the progress value.
                                        var item = workItems[idx] as ObjectItem;
                                        if (item != null)
                                        {
                                            context.Send(_ =>
                                            {
                                                // The label is Resources.Root when the source is a
                                                // bucket or an account; otherwise it is the source
                                                // name passed through FormatEllipsis with 10.
                                                dialog.ItemPath = string.Format(
                                                    "{0}:{1}", 
                                                    source is BucketItem || source is AccountItem ? Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10),
                                                    provider.GetRelativePath(item, source));
                                                // Value counts the objects started, so it rises
                                                // before this object's copy has succeeded or failed.
                                                dialog.Value++;

                                                if (dialog.IsCancelled)
                                                {
                                                    token.Cancel();
                                                }

                                                return;
                                            }, null);

                                            token.Token.ThrowIfCancellationRequested();

                                            // A listing carries no encryption; the headers tell it.
                                            await item.Object.GetPropertiesAsync();

                                            // Objects that are already unencrypted are counted in
                                            // progress but not copied.
                                            var target = GetTargetEncryption(item);
                                            // Only the method is compared, so an object whose
                                            // method already matches the target is left alone even
                                            // if its key id differs.
                                            if (item.Object.Properties.Encryption != target.Method)
                                            { 
                                                // Kept so that the method read from the headers can
                                                // be put back on the properties if the copy fails.
                                                var originalMethod = item.Object.Properties.Encryption;

                                                // Only AmazonS3Exception is handled per object; any
                                                // other exception from the copy leaves the parallel
                                                // loop and reaches the outer catch.
                                                try
                                                {
                                                    // The target settings are put on the object's
                                                    // properties before the object is copied onto
                                                    // itself.
                                                    item.Object.Properties.Encryption = target.Method;
                                                    item.Object.Properties.EncryptionKeyId = target.KeyId;
                                                    await item.Object.CopyFromAsync(item.Object, false);

                                                    // Raised only after the copy has succeeded.
                                                    NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, item);
                                                }
                                                catch (AmazonS3Exception exc)
                                                {
                                                    // Puts the method read from the headers back on the
                                                    // properties.
                                                    item.Object.Properties.Encryption = originalMethod;

                                                    // The lock keeps parallel workers from showing more
                                                    // than one error prompt at a time. The token is
                                                    // checked both before Send and inside it, because a
                                                    // prompt from another worker may have cancelled the
                                                    // run while this one was waiting.
                                                    lock (context)
                                                    {
                                                        if (!token.IsCancellationRequested)
                                                        {
                                                            context.Send(
                                                                _ =>
                                                                {
                                                                    if (token.IsCancellationRequested)
                                                                    {
                                                                        return;
                                                                    }

                                                                    // Tests the number of selected items, not the number
                                                                    // of discovered objects. With several selected items
                                                                    // the user can continue or cancel everything. With
                                                                    // one selected item, such as a single folder holding
                                                                    // many objects, only an OK message appears and the
                                                                    // loop carries on.
                                                                    if (items.Length > 1)
                                                                    {
                                                                        if (
                                                                            TaskDialogMessageBox.Show(
                                                                                dialog.Handle,
                                                                                string.Format(
                                                                                    Error.Continue,
                                                                                    ExceptionHelper.GetExceptionMessage(exc),
                                                                                    item.GetRelativePath(source)),
                                                                                Resources.CloudXplorer,
                                                                                MessageBoxButtons.YesNo,
                                                                                MessageBoxIcon.Hand)
                                                                            != DialogResult.Yes)
                                                                        {
                                                                            token.Cancel();
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        TaskDialogMessageBox.Show(
                                                                            dialog.Handle,
                                                                            string.Format(
                                                                            Error.GeneralError,
                                                                            ExceptionHelper.GetExceptionMessage(exc),
                                                                            item.GetRelativePath(source)),
                                                                            Resources.CloudXplorer,
                                                                            MessageBoxButtons.OK,
                                                                            MessageBoxIcon.Hand);
                                                                    }
                                                                },
                                                                null);
                                                        }

                                                        // Ends the work for this object only; the other
                                                        // workers keep running unless the token was
                                                        // cancelled.
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    },
                                    token.Token);
                            }),
                        token.Token);
                }
                catch (Exception ex)
                {
                    // Errors that ExceptionHelper.IsCanceled reports as cancellation end the
                    // command without a message; any other error is shown over the main window.
                    if (!ExceptionHelper.IsCanceled(ex))
                    {
                        TaskDialogMessageBox.Show(
                            new Win32Window(ApplicationHelper.HandleRef),
                            ExceptionHelper.GetExceptionMessage(ex),
                            Resources.CloudXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                    }
                }
                finally
                {
                    // Runs after success, cancellation and failure alike, so the token is disposed
                    // and the progress dialog is closed and disposed in every case.
                    token.Dispose();
                    dialog.CloseDialog();
                    dialog.Dispose();
                }
            }
        }

        /// <summary>
        /// The confirmation texts for buckets, for folders with objects and for objects.
        /// </summary>
        protected virtual string[] Confirmations
        {
            // A new array is built on each read. ExecuteAsync reads indexes 0 to 2, so an override
            // must return at least three texts in this order.
            get { return new[] { Resources.DecryptBucket, Resources.DecryptFoldersAndObjects, Resources.DecryptObjects }; }
        }

        /// <summary>
        /// The encryption the self-copy gives an object: none, with its key id left as it is.
        /// </summary>
        protected virtual (S3EncryptionMethod Method, string KeyId) GetTargetEncryption(ObjectItem item)
        {
            // For example, an object whose method is not None and whose key id is k yields (None,
            // k); ExecuteAsync copies it because None differs from its current method, and the key
            // id stays k.
            return (S3EncryptionMethod.None, item.Object.Properties.EncryptionKeyId);
        }
    }
}
