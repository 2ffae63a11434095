/*
 * Drives a properties view for one or more S3 objects: it builds an ObjectPropertiesModel from the
 * selected items, fetches ACL, metadata and versions on background tasks, and writes the results
 * into the model. Version operations (restore, copy, download, delete) always work through the
 * first selected object, resolving each chosen version to an object reference under its parent, or
 * under the bucket when there is no parent. Background work updates the model and dialog on the UI
 * thread through the SynchronizationContext captured when each method starts. Those methods
 * therefore need to be called from a thread that has one. SaveModel writes edited headers,
 * metadata and ACL back to storage under a progress dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using System.Threading.Tasks;
using System.Threading;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    class ObjectPropertiesController
    {
        public ObjectPropertiesModel Model { get; private set; }

        /// <summary>
        /// The first item supplies the read-only flag and the parent, so an empty array throws
        /// there. Every item is cast to ObjectItem, so any other ICloudItem type throws
        /// InvalidCastException.
        /// </summary>
        public ObjectPropertiesController(ICloudItem[] items)
        {
            if (items == null) throw new ArgumentNullException("items");

            Model = new ObjectPropertiesModel(items[0].StorageAccount.IsReadOnly);
            Model.SetItems(items[0].GetParent(), items.Cast<ObjectItem>().Select(x => x.Object).ToArray());
        }

        public async Task LoadPermissionsAsync(S3Object item)
        {
            // The ACL is fetched on the thread pool; after the await, SetAcl runs back on the
            // caller's context.
            var acl = await Task.Run(async () => 
            {
                var gg = await item.GetAclAsync();
                return gg;
            });

            Model.SetAcl(acl);
        }

        /// <summary>
        /// Copies the chosen version over the current object, then raises an ItemChanged
        /// notification so open views refresh.
        /// </summary>
        public Task RestoreVersionAsync(HandleRef owner, int idx)
        {
            var item = Model.Items[0];
            var version = Model.Versions[idx];
            var source = item.Parent == null
                ? item.Bucket.GetObjectReference(version)
                : item.Parent.GetObjectReference(version);

            return Task.Run(async () =>
            {
                await item.CopyFromAsync(source, false);
                NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ObjectItem(item));
            });
        }

        public Task CopyVersionsAsync(HandleRef owner, int[] indices, object target)
        {
            var item = Model.Items[0];
            // Each index picks an entry from Model.Versions and becomes a reference to that
            // specific version, wrapped as an ObjectItem so the shared S3 storage manager can copy
            // it like any other item.
            var objItems = indices.Select(x => Model.Versions[x])
                .Select(x => item.Parent == null
                        ? item.Bucket.GetObjectReference(x)
                        : item.Parent.GetObjectReference(x))
                .Select(x => new ObjectItem(x))
                .ToArray<ICloudItem>();

            // The target object is turned into an ICloudItem by the S3 item factory before being
            // passed to CopyAsync.
            return IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3).CopyAsync(owner, objItems, IoC.Resolve<ICloudItemFactory>(StorageAccountType.AmazonS3).CreateItem(target));
        }

        public Task DownloadVersionsAsync(HandleRef owner, int[] indices, string targetPath)
        {
            var item = Model.Items[0];
            var objItems = indices.Select(x => Model.Versions[x])
                .Select(x => item.Parent == null
                        ? item.Bucket.GetObjectReference(x)
                        : item.Parent.GetObjectReference(x))
                .Select(x => new ObjectItem(x))
                .ToArray<ICloudItem>();

            // DownloadBehavior.IncludeVersions is passed so the storage manager treats these
            // version references as versions, not as the current objects.
            return IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3).DownloadAsync(owner, objItems, targetPath, DownloadBehavior.IncludeVersions, null);
        }

        public Task DeleteVersionsAsync(int[] indices)
        {
            var context = SynchronizationContext.Current;

            var item = Model.Items[0];

            // Each version keeps its list index so it can be removed from Model.Versions after
            // deletion. Sorting by index descending matters: for indices [1, 3], deleting 3 first
            // leaves index 1 unchanged, whereas removing 1 first would shift the old entry 3 to
            // position 2.
            var versions = indices.Select(x => new Tuple<int, ObjectProperties>(x, Model.Versions[x]))
                .Select(x => new Tuple<int, S3Object>(x.Item1, item.Parent == null
                    ? item.Bucket.GetObjectReference(x.Item2)
                    : item.Parent.GetObjectReference(x.Item2)))
                    .OrderByDescending(x => x.Item1)
                    .ToArray();

            return Task.Run(async () =>
            {
                foreach(var version in versions)
                {
                    await version.Item2.DeleteAsync(true);
                    var idx = version.Item1;
                    // Send blocks until the UI thread has removed the entry, so the list is never
                    // changed concurrently. The bounds check skips an index that is already out of
                    // range.
                    context.Send(delegate
                    {
                        if (idx >= 0 && idx < Model.Versions.Count)
                            Model.Versions.RemoveAt(idx);
                    }, null);
                }
            });
        }

        /// <summary>
        /// Properties are refreshed on the thread pool. Metadata is copied into the model only when
        /// IsLive is unknown or true.
        /// </summary>
        public async Task LoadPropertiesAsync(S3Object item)
        {
            await Task.Run(async () =>
            {
                await item.GetPropertiesAsync();
            });

            if (!item.Properties.IsLive.HasValue || item.Properties.IsLive.Value)
                Model.SetMetadata(item.Properties.Metadata);
        }

        public async Task LoadVersionsAsync(S3Object item)
        {
            // Versions are sorted newest first by LastModified before reaching the model, so
            // indices used by the version operations refer to this order.
            var versions = await Task.Run(async () =>
            {
                var result = await item.GetVersionsAsync(false);

                return result.OrderByDescending(x => x.LastModified).ToList();
            });

            Model.SetVersions(versions);
        }

        /// <summary>
        /// Sums the stored Length of every selected item, counting a missing length as zero; for
        /// lengths 100 and null it adds 100. The total is added to Model.CalcLength, starting from
        /// zero if it is null, unless cancelCallback returns true or Model is null.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;
            var items = Model.Items;

            try
            {
                await Task.Run(delegate 
                {
                    // The sum is computed off the UI thread, while the model update inside Send
                    // runs on it.
                    var length = items.Sum(x => x.Properties.Length.GetValueOrDefault());

                    context.Send(delegate
                    {
                        if (!token.IsCancellationRequested)
                        {
                            if (cancelCallback() || Model == null)
                                token.Cancel();
                            else
                            {
                                if (!Model.CalcLength.HasValue)
                                    Model.CalcLength = 0;

                                Model.CalcLength += length;
                            }
                        }
                    }, null);

                    // Cancelling from inside Send surfaces here as an exception, and the empty
                    // catch swallows it.
                    token.Token.ThrowIfCancellationRequested();
                }, token.Token);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // When the calculation was not cancelled, CalcLength is left non-null and
                // updateCallback runs a second time so the view shows the final value.
                if (!token.IsCancellationRequested)
                {
                    if (!Model.CalcLength.HasValue)
                        Model.CalcLength = 0;

                    updateCallback();
                }

                token.Dispose();
            }
        }

        /// <summary>
        /// Returns true when the user cancelled. Nothing is written when the model has no changes.
        /// </summary>
        public async Task<bool> SaveModel(OperationsProgressDialog dialog, ICloudItem parent)
        {
            var canceled = false;

            if (Model.IsModified)
            {
                var context = SynchronizationContext.Current;
                var items = Model.Items;
                var token = new CancellationTokenSource();

                try
                {
                    await Task.Run(async delegate
                    {
                        if (Model.PropertiesModified || Model.MetadataModified)
                        {
                            context.Send(delegate
                            {
                                // TotalValue is a 0–100 scale; Value is later set as a percentage
                                // of items processed.
                                dialog.TotalSize = (ulong)items.Sum(x => x.Properties.Length.GetValueOrDefault());
                                dialog.TotalCount = (ulong)items.Length;
                                dialog.TotalValue = 100;
                                dialog.Mode = OperationMode.Run;
                                dialog.ShowsTimeRemaining = true;

                                // With several objects the user must confirm. Answering anything
                                // but Yes cancels the token, which throws at the next line and
                                // ends the save as cancelled.
                                if (items.Length > 1)
                                {
                                    if (TaskDialogMessageBox.Show(dialog.Handle, Resources.ApplyAttributesObjects, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                                        token.Cancel();
                                }
                            }, null);
                            token.Token.ThrowIfCancellationRequested();

                            // Objects are processed in parallel, up to TaskHelper.Dop at a time.
                            // Dialog updates go through Send, so Count is incremented one at a
                            // time on the UI thread.
                            await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.Dop, async delegate(int index)
                            {
                                var obj = items[index];

                                context.Send(delegate
                                    {
                                        dialog.ItemPath = string.Format("{0}:{1}", parent.Name, new S3StorageManager().GetRelativePath(new ObjectItem(obj), parent));
                                        // Progress is computed before Count is incremented; with 4
                                        // items the reported values are 0, 25, 50 and 75.
                                        dialog.Value = dialog.Count * 100 / (ulong)items.Length;
                                        dialog.Count++;

                                        if (dialog.IsCancelled)
                                            token.Cancel();
                                    }, null);
                                token.Token.ThrowIfCancellationRequested();

                                // A single object is written without checking it exists. With
                                // several, objects that no longer exist are skipped.
                                if (items.Length == 1 || await obj.ExistsAsync())
                                {
                                    ObjectProperties properties;

                                    // Even with no header edits a fresh properties object is sent;
                                    // SetPropertiesAsync keeps the object's own value for each
                                    // header left empty, so a metadata-only save keeps them.
                                    if (!Model.PropertiesModified)
                                        properties = new ObjectProperties("properties");
                                    else
                                    {
                                        properties = new ObjectProperties("properties");

                                        // Headers the user did not edit take each object's own
                                        // current value, so a multi-object save changes only the
                                        // edited headers on each object.
                                        properties.ContentType = Model.ContentTypeModified ? Model.ContentType : obj.Properties.ContentType;
                                        properties.ContentEncoding = Model.ContentEncodingModified ? Model.ContentEncoding : obj.Properties.ContentEncoding;
                                        properties.ContentLanguage = Model.ContentLanguageModified ? Model.ContentLanguage : obj.Properties.ContentLanguage;
                                        properties.CacheControl = Model.CacheControlModified ? Model.CacheControl : obj.Properties.CacheControl;
                                        properties.ContentDisposition = Model.ContentDispositionModified ? Model.ContentDisposition : obj.Properties.ContentDisposition;
                                    }

                                    if (Model.MetadataModified)
                                        properties.Metadata = Model.Metadata;

                                    await obj.SetPropertiesAsync(properties);
                                    NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ObjectItem(obj));
                                }
                            }, token.Token);
                        }

                        if (Model.MetadataModified)
                            Model.SetMetadata(Model.Metadata);

                        // The ACL is written only to the first selected object.
                        if (Model.AclModified)
                        {
                            var obj = Model.Items[0];

                            context.Send(delegate
                            {
                                dialog.TotalCount = 1;
                                dialog.Mode = OperationMode.Run;
                                dialog.ItemPath = string.Format("{0}:{1}", parent.Name, new S3StorageManager().GetRelativePath(new ObjectItem(obj), parent));

                                if (dialog.IsCancelled)
                                    token.Cancel();
                            }, null);
                            token.Token.ThrowIfCancellationRequested();

                            await obj.SetAclAsync(Model.Acl);
                            Model.SetAcl(Model.Acl);
                        }
                    }, token.Token);
                }
                catch (OperationCanceledException)
                {
                    // Rethrows a cancellation that did not come from this method's own token.
                    if (!token.IsCancellationRequested)
                        throw;
                }
                finally
                {
                    // Any cancellation of the token, whether from the confirmation prompt or the
                    // dialog, is reported to the caller through the return value.
                    if (token.IsCancellationRequested)
                        canceled = true;

                    token.Dispose();
                }
                // Runs only when the save completes, so a failed or cancelled save stays marked
                // as modified.
                if (!canceled)
                    Model.IsModified = false;
            }

            return canceled;
        }
    }
}
