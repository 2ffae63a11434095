/*
 * Drives the share properties dialog: it builds a SharePropertiesModel from the selected shares,
 * loads their ACL policies and metadata, sums file sizes, and writes edits back. Slow storage
 * calls run on the thread pool through Task.Run, while every touch of the dialog, the callbacks
 * and the model's length is marshalled back with SynchronizationContext.Send onto the context
 * captured when the method starts, so these methods are meant to be called from the UI thread.
 * Saving first applies content properties to every file of every selected share, then writes
 * metadata and policies to the first share only. A CancellationTokenSource per operation links
 * user cancels to both background loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class SharePropertiesController
    {
        public SharePropertiesModel Model { get; private set; }

        public SharePropertiesController(ICloudItem[] items)
        {
            // Every item must be a ShareItem (otherwise the cast throws), and the array must hold
            // at least one item since the first one decides the read-only state and is passed
            // separately to the model.
            if (items == null) throw new ArgumentNullException(nameof(items));

            Model = new SharePropertiesModel(items[0].StorageAccount.IsReadOnly);
            Model.SetItems(items[0], items.Select(x => ((ShareItem)x).Share).ToArray());
        }

        public async Task LoadPermissionsAsync(Share share)
        {
            // The ACL fetch runs on the thread pool; after the await the model is updated back on
            // the caller's context when it has one.
            var permissions = await Task.Run(async () => await share.GetAclAsync());
            Model.SetSharePolicies(permissions.SharedAccessPolicies);
        }

        public async Task LoadMetadataAsync(Share share)
        {
            var nvc = await Task.Run(async () => await share.GetMetadataAsync());
            Model.SetMetadata(nvc);
        }

        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            // Called once before the work so the UI can show a pending state, and again in finally
            // when the run was not cancelled.
            updateCallback();

            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;
            Share[] items = Model.Items;

            try
            {
                await Task.Run(async () =>
                {
                    // Lengths are summed per share and added to the model one share at a time,
                    // e.g. shares holding files of 100+20 and 30 bytes add 120 then 30, ending at
                    // 150.
                    foreach (var share in items)
                    {
                        long length = 0;

                        var files = await share.ListFilesHierarchyAsync();

                        foreach (var file in files.OfType<File>())
                        {
                            length += file.Properties.Length;
                        }

                        // A share with no file bytes skips the Send, so neither its length nor the
                        // user's cancel request is checked for it.
                        if (length > 0)
                        {
                            // Send blocks this worker until the UI thread has run the delegate, so
                            // the model update and the cancelCallback check happen on the UI
                            // thread before the next share starts.
                            context.Send(_ =>
                            {
                                if (token.IsCancellationRequested == false)
                                {
                                    if (cancelCallback() == false && Model != null)
                                    {
                                        // CalcLength starts as null so the UI can tell "not yet
                                        // computed" from zero; it becomes 0 on the first addition.
                                        if (Model.CalcLength == null)
                                        {
                                            Model.CalcLength = 0;
                                        }

                                        Model.CalcLength += length;
                                    }
                                    else
                                    {
                                        token.Cancel();
                                    }
                                }
                            }, null);
                        }

                        // Cancellation set inside the Send above surfaces here, ending the loop
                        // after the current share.
                        token.Token.ThrowIfCancellationRequested();
                    }
                }, token.Token);
            }
            catch (Exception)
            {
                // ignore exceptions silently
            }
            finally
            {
                // After a cancel neither the null-to-0 step nor the final updateCallback runs, so
                // CalcLength may stay null or hold a partial sum; errors that are swallowed still
                // reach this branch, so the UI shows whatever was summed.
                if (token.IsCancellationRequested == false)
                {
                    if (Model.CalcLength == null)
                    {
                        Model.CalcLength = 0;
                    }

                    updateCallback();
                }

                token.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when the run was cancelled through its own token; returns false both
        /// after a save and when nothing was modified.
        /// </summary>
        public async Task<bool> SaveModel(OperationsProgressDialog dialog)
        {
            bool canceled = false;

            if (Model.IsModified)
            {
                Share[] items = Model.Items;
                var context = SynchronizationContext.Current;

                var token = new CancellationTokenSource();

                try
                {
                    await Task.Run(async () =>
                    {
                        if (Model.PropertiesModified)
                        {
                            // All files across all selected shares are listed first so the dialog
                            // can show the total count and size before the user confirms.
                            var workItems = new List<File>();

                            foreach (var itemShare in items)
                            {
                                var files = await itemShare.ListFilesHierarchyAsync();

                                foreach (var file in files.OfType<File>())
                                {
                                    workItems.Add(file);
                                }

                                token.Token.ThrowIfCancellationRequested();
                            }

                            context.Send(_ =>
                            {
                                dialog.TotalSize = (ulong)workItems.Sum(y => y.Properties.Length);
                                dialog.TotalCount = (ulong)workItems.Count;
                                dialog.TotalValue = 100ul;
                                dialog.Mode = OperationMode.Run;
                                dialog.ShowsTimeRemaining = true;

                                // The user must answer Yes to go on; any other answer cancels the
                                // token, and the ThrowIfCancellationRequested below stops before
                                // any file is changed.
                                if (TaskDialogMessageBox.Show(
                                    dialog.Handle,
                                    Resources.ApplyAttributesShares,
                                    Resources.CloudXplorer,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question) != DialogResult.Yes)
                                {
                                    token.Cancel();
                                }
                            }, null);

                            token.Token.ThrowIfCancellationRequested();

                            // Files are processed in parallel with TaskHelper.Dop as the degree of
                            // parallelism, sharing one token so a cancel from any worker stops the
                            // rest.
                            await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop,
                                async index =>
                                {
                                    File file = workItems[index];

                                    context.Send(_ =>
                                    {
                                        dialog.ItemPath = $"{file.Share.Name}:{file.Path}";
                                        // Value is taken before Count is incremented, so with 4
                                        // files the reported percentages are 0, 25, 50 and 75; the
                                        // dialog updates are serialised on the UI thread because
                                        // each worker waits in Send.
                                        dialog.Value = dialog.Count * 100ul / (ulong)workItems.Count;
                                        dialog.Count = dialog.Count + 1;

                                        if (dialog.IsCancelled)
                                        {
                                            token.Cancel();
                                        }
                                    }, null);

                                    token.Token.ThrowIfCancellationRequested();

                                    var exists = await file.ExistsAsync();
                                    // Files removed since the listing are skipped without error.
                                    if (exists)
                                    {
                                        // Only fields the user changed take the model's value;
                                        // every other field keeps the file's current value, so
                                        // unchanged properties are written back as they were.
                                        var properties = new FileProperties("properties")
                                        {
                                            ContentType = Model.ContentTypeModified ? Model.ContentType : file.Properties.ContentType,
                                            ContentEncoding = Model.ContentEncodingModified ? Model.ContentEncoding : file.Properties.ContentEncoding,
                                            ContentLanguage = Model.ContentLanguageModified ? Model.ContentLanguage : file.Properties.ContentLanguage,
                                            CacheControl = Model.CacheControlModified ? Model.CacheControl : file.Properties.CacheControl,
                                            ContentDisposition = Model.ContentDispositionModified ? Model.ContentDisposition : file.Properties.ContentDisposition
                                        };

                                        await file.SetPropertiesAsync(properties);
                                        NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new FileItem(file));
                                    }
                                }, token.Token);
                        }

                        // Metadata and policies are written to the first selected share only, even
                        // when several shares were selected.
                        Share share = Model.Items[0];

                        context.Send(_ =>
                        {
                            dialog.TotalCount = 1;
                            dialog.Mode = OperationMode.Run;
                            dialog.ItemPath = $"{share.Name}:{Resources.Root}";
                        }, null);

                        if (Model.MetadataModified)
                        {
                            await share.SetMetadataAsync(Model.Metadata);
                            // The just-saved metadata is passed back into the model after the
                            // service call succeeds.
                            Model.SetMetadata(Model.Metadata);
                        }

                        if (Model.SharePoliciesModified)
                        {
                            var permissions = new SharePermissions();
                            // The model's policies replace the share's whole ACL in one
                            // SetAclAsync call.
                            permissions.SharedAccessPolicies.AddRange(Model.SharePolicies);

                            await share.SetAclAsync(permissions);
                            NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ShareItem(share));

                            Model.SetSharePolicies(Model.SharePolicies);
                            SharePolicyManager.SetPolicies(share, Model.SharePolicies);
                        }
                    }, token.Token);

                    // Reached only when the background work finished without throwing, so a
                    // cancelled or failed save leaves the model marked modified.
                    Model.IsModified = false;
                }
                catch (OperationCanceledException)
                {
                    // An OperationCanceledException not caused by this token is rethrown to the
                    // caller instead of being treated as a user cancel.
                    if (!token.IsCancellationRequested)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Only a requested cancellation is caught above, so the caller gets other
                    // exceptions; the result is true only when the token was cancelled.
                    if (token.IsCancellationRequested)
                    {
                        canceled = true;
                    }

                    token.Dispose();
                }
            }

            return canceled;
        }
    }
}
