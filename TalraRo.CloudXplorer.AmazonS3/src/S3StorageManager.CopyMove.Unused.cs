/*
 * Copies, moves or renames S3 objects by first expanding the selected items into a flat work list
 * and then handling each entry through ParallelHelper.ForEachAsync while a progress dialog is
 * updated through context.Send. Each entry is copied to the path it had under the source, placed
 * under the target, with a copy suffix added when source and target are the same. Name conflicts
 * are settled by asking the user, and the skip-all or overwrite-all answers are shared by every
 * worker. For move and rename the source object is deleted after a successful copy, and the
 * source's cache entry is removed once all entries are done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Amazon.S3;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.UI;

namespace TalraRo.CloudXplorer.AmazonS3
{
    public partial class S3StorageManager : IStorageManager
    {
        /// <summary>
        /// Copy keeps the source objects; Move and Rename delete each source after copying it, and
        /// Rename also skips the folder-create notification for placeholders.
        /// </summary>
        internal enum StorageOperationType { Copy, Move, Rename }

        async private Task DoStorageItemOperation(List<ICloudItem> items, ICloudItem target, StorageOperationType operationType)
        {
            // The discovered list is what gets processed, and each entry is cast to ObjectItem
            // below, so discovery must return only object items.
            List<ICloudItem> workItems = await DiscoverAsync(this.handleRef, items, ListBehavior.Default, token.Token, ReportDiscoveryProgress);

            token.Token.ThrowIfCancellationRequested();

            context.Send((o) =>
            {
                dialog.Start(string.Format(Properties.Resources.CopyingItems, FormatHelper.FormatEllipsis(source.Name, 15)));
                dialog.Count = 0;
                // Closing or cancelling the dialog cancels the shared token, which every worker
                // checks between steps.
                dialog.UserProgress += (s, e) => { if (token != null) token.Cancel(); };
            }, null);

            // These three locals are shared by all concurrent workers, so the counter is changed
            // only through Interlocked, and the two flags are set only inside the locked prompt.
            int itemsSoFar = 0;
            bool skipAll = false;
            bool overwriteAll = false;

            await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, async index =>
            {
                ObjectItem item = (ObjectItem)workItems[index];
                // A placeholder that is moved or renamed leaves its parent folder, so listeners
                // are told that folder is gone.
                if (item.IsPlaceholder && operationType != StorageOperationType.Copy)
                {
                    NotificationManager.ChangeNotify(NotificationEvent.FolderDelete, item.GetParent());
                }

                // the name of the source items relative the source path
                string relativeName = GetRelativePath(item, source);

                // Copying into the same folder would hit the same key, so the file name gets a
                // suffix; for example "docs/report.txt" becomes "docs/report - " plus the Copy
                // resource text plus ".txt". With no slash, LastIndexOfAny returns -1 and the
                // prefix is empty.
                if (source.Equals(target))
                {
                    int nameStart = relativeName.LastIndexOfAny(new[] { '/', '\\' }) + 1;
                    relativeName = String.Format("{0}{1} - {2}{3}", relativeName.Substring(0, nameStart),
                        Path.GetFileNameWithoutExtension(relativeName), Properties.Resources.Copy, Path.GetExtension(relativeName));
                }

                if (!item.IsPlaceholder)
                {
                    context.Send((o) =>
                    {
                        // Shows Root when the source is a bucket, otherwise the source name cut to
                        // 10 characters, followed by the relative name.
                        dialog.ItemPath = String.Format("{0}:{1}", (source is BucketItem ? Properties.Resources.Root
                            : FormatHelper.FormatEllipsis(source.Name, 10)), relativeName);
                        if (dialog.IsCancelled) token.Cancel();
                    }, null);
                }
                else
                {
                    if (operationType != StorageOperationType.Rename)
                        NotificationManager.ChangeNotify(NotificationEvent.FolderCreate,
                            new FolderItem(ObjectHelper.GetTargetFolder(target, relativeName)));
                }

                token.Token.ThrowIfCancellationRequested();

                try
                {
                    // The target object sits under the target at the same relative path, and it
                    // takes the encryption settings when a policy is set.
                    S3Object targetObject = ObjectHelper.GetTargetObject(target, relativeName);
                    if (this.encryptionPolicy != null)
                    {
                        targetObject.Properties.Encryption = encryptionPolicy.Method;
                        targetObject.Properties.EncryptionKeyId = encryptionPolicy.KeyArn;
                    }

                    bool overwrite = false;
                    // Non-placeholders start with the flag set unless overwrite-all is already
                    // chosen; after a conflict that the user lets through, the copy is retried
                    // with the flag cleared.
                    if (!item.IsPlaceholder && !overwriteAll) { overwrite = true; }

                    while (true)
                    {
                        try
                        {
                            await targetObject.CopyFromAsync(item.Object, overwrite);
                            break;
                        }
                        catch (AmazonS3Exception ex)
                        {
                            Log.Exception(ex);
                            // Only a Conflict status leads to the prompt; any other S3 error is
                            // rethrown to the outer handler.
                            if (ex.StatusCode == HttpStatusCode.Conflict)
                            {
                                if (skipAll)
                                {
                                    // The item counts as done even though it is skipped, because
                                    // this early return never reaches the final increment.
                                    Interlocked.Increment(ref itemsSoFar);
                                    return;
                                }
                                if (!overwriteAll)
                                {
                                    bool skip = false;

                                    // The lock lets only one worker prompt at a time; inside, the
                                    // flags are checked again, since another worker may have
                                    // answered while this one waited.
                                    lock (context)
                                        context.Send((o) =>
                                        {
                                            bool dontAsk = false;
                                            if (token.IsCancellationRequested || overwriteAll || skipAll) return;
                                            switch (TaskDialogHelper.RequestOverwriteObject(dialog.Handle, relativeName, out dontAsk))
                                            {
                                                case System.Windows.Forms.DialogResult.Cancel:
                                                    if (token != null) token.Cancel();
                                                    break;
                                                case System.Windows.Forms.DialogResult.Ignore:
                                                    skip = true;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            // "Don't ask again" turns the answer into a global
                                            // choice: skip with dontAsk sets skipAll, and any
                                            // other answer with dontAsk sets overwriteAll.
                                            skipAll = skip && dontAsk;
                                            overwriteAll = !skip && dontAsk;
                                        }, null);

                                    token.Token.ThrowIfCancellationRequested();
                                    if (skip || skipAll)
                                    {
                                        Interlocked.Increment(ref itemsSoFar);
                                        return;
                                    }
                                }
                                overwrite = false;
                                continue;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                    context.Send((o) =>
                    {
                        // CompareExchange with equal values reads the counter atomically. Because
                        // this item has not been counted yet, the value stays under 100; for
                        // example, with 4 items the last update shows 3*100/4 = 75.
                        dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                        // meter value should not reach 100 until the last item is uploaded
                        dialog.Value = (ulong)(dialog.Count * 100 / (ulong)workItems.Count);
                        // Items with no known size add zero to the byte total.
                        dialog.Size += (ulong)(item.Size.HasValue ? item.Size : 0);
                        if (dialog.IsCancelled) token.Cancel();
                    }, null);

                    if (!item.IsPlaceholder)
                    {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreate, new ObjectItem(targetObject));
                    }

                    if (operationType != StorageOperationType.Copy)
                    {
                        try
                        {
                            // The delete happens only after the copy succeeds. A failed delete is
                            // logged and does not stop the operation, so the source can remain
                            // next to its copy.
                            await item.Object.DeleteAsync(false);
                            if (!item.IsPlaceholder)
                            {
                                NotificationManager.ChangeNotify(NotificationEvent.ItemDelete, item);
                            }
                        }
                        catch (AmazonS3Exception ex)
                        {
                            Log.Exception(ex);
                        }
                    }

                    token.Token.ThrowIfCancellationRequested();
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);
                    // A cancellation found inside the exception cancels the whole run and
                    // rethrows, so it never reaches the error prompt.
                    if (ExceptionHelper.IsCanceled(exc))
                    {
                        if (token != null) token.Cancel();
                        token.Token.ThrowIfCancellationRequested();
                    }
                    // Failed placeholders are only logged. For real objects, a run with several
                    // items asks whether to continue, and "No" cancels; a single-item run just
                    // shows the error.
                    if (!item.IsPlaceholder)
                    {
                        lock (context)
                        {
                            if (workItems.Count > 1)
                            {
                                context.Send((o) =>
                                {
                                    if (token.IsCancellationRequested) return;
                                    dialog.Mode = OperationMode.Error;
                                    dialog.SuspendTimer();
                                    if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(
                                        Properties.Error.Continue,
                                        ExceptionHelper.GetExceptionMessage(exc), item.Object.Path),
                                        Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error)
                                        != DialogResult.Yes)
                                        if (token != null) token.Cancel();
                                    dialog.ResumeTimer();
                                    dialog.Mode = OperationMode.Normal;
                                }, null);
                                token.Token.ThrowIfCancellationRequested();
                            }
                            else
                            {
                                context.Send((o) =>
                                {
                                    dialog.Mode = OperationMode.Error;
                                    dialog.SuspendTimer();
                                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc),
                                        Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    dialog.ResumeTimer();
                                    dialog.Mode = OperationMode.Normal;
                                }, null);
                            }
                        }
                    }
                }

                // Failed items are counted too, so progress moves on past errors.
                Interlocked.Increment(ref itemsSoFar);
            }, token.Token);

            // Cache entries for the source are cleared after all workers finish, because moved
            // objects no longer exist there.
            if (operationType != StorageOperationType.Copy)
            {
                // this must be performed in memory, since the object are no longer in the storage:
                Cache.Remove(CacheHelper.GetCacheKey(source));
            }
        }
    }
}
