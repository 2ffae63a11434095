/*
 * Backs a properties dialog for one or more Google Storage objects. The constructor wraps the
 * selection in a model; load methods fetch the ACL, properties and version list on pool threads;
 * the save and version methods write changes back. Version commands turn indices into the model's
 * version list into object references under the first item's parent folder, or under its bucket
 * when there is no parent. Background work makes UI-side changes (model lists, dialog progress,
 * prompts) through the SynchronizationContext captured when a method starts, so these methods must
 * start on a thread that has one, or Send fails on null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    /// <summary>
    /// Holds the model for the selected objects; its methods read it and update it as work
    /// completes.
    /// </summary>
    internal class ObjectPropertiesController
    {
        /// <summary>
        /// Set once by the constructor; the private setter keeps callers from swapping it.
        /// </summary>
        public ObjectPropertiesModel Model { get; private set; }

        /// <summary>
        /// Needs a non-empty array of ObjectItem instances: an empty array fails on items[0], and
        /// any other item type fails in Cast. The read-only flag and the parent come from the first
        /// item only.
        /// </summary>
        public ObjectPropertiesController(ICloudItem[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            Model = new ObjectPropertiesModel(items[0].StorageAccount.IsReadOnly);
            Model.SetItems(items[0].GetParent(), items.Cast<ObjectItem>().Select(x => x.Object).ToArray());
        }

        public async Task LoadPermissionsAsync(GsObject item)
        {
            // GetAclAsync runs on a pool thread; the await resumes on the caller's context, so
            // SetAcl updates the model there.
            var acl = await Task.Run(async () => await item.GetAclAsync());

            Model.SetAcl(acl);
        }

        /// <summary>
        /// Restores a version by copying it over the first selected item; idx is a position in
        /// Model.Versions.
        /// </summary>
        public Task RestoreVersionAsync(HandleRef owner, int idx)
        {
            GsObject obj;

            var item = Model.Items[0];
            var version = Model.Versions[idx];

            // An object with no parent folder sits at the bucket root, so the reference is
            // resolved from the bucket.
            if (item.Parent == null)
            {
                obj = item.Bucket.GetObjectReference(version);
            }
            else
            {
                obj = item.Parent.GetObjectReference(version);
            }

            return Task.Run(async () =>
            {
                // The copy and the change notification both run on the pool thread, and the
                // notification fires only if the copy succeeds.
                await item.CopyFromAsync(obj);

                NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ObjectItem(item));
            });
        }

        /// <summary>
        /// Wraps each selected version as an ObjectItem and leaves the copy to the Google Storage
        /// manager; the target object is turned into a cloud item by the registered factory.
        /// </summary>
        public Task CopyVersionsAsync(HandleRef owner, int[] indices, object target)
        {
            var item = Model.Items[0];
            var items = indices.Select(x => Model.Versions[x])
                .Select(x =>
                            {
                                GsObject obj;

                                if (item.Parent == null)
                                {
                                    obj = item.Bucket.GetObjectReference(x);
                                }
                                else
                                {
                                    obj = item.Parent.GetObjectReference(x);
                                }

                                return new ObjectItem(obj);
                            })
                .ToArray();

            var storageManager = IoC.Resolve<IStorageManager>(StorageAccountType.GoogleStorage);

            // The returned task is the manager's own, so failures surface to the caller.
            return storageManager.CopyAsync(owner, items, IoC.Resolve<ICloudItemFactory>(StorageAccountType.GoogleStorage).CreateItem(target));
        }

        /// <summary>
        /// Builds items the same way as CopyVersionsAsync and asks the manager for a download that
        /// includes versions, passing null for the final argument.
        /// </summary>
        public Task DownloadVersionsAsync(HandleRef owner, int[] indices, string targetPath)
        {
            var item = Model.Items[0];
            var items = indices.Select(x => Model.Versions[x])
                .Select(x =>
                            {
                                GsObject obj;

                                if (item.Parent == null)
                                {
                                    obj = item.Bucket.GetObjectReference(x);
                                }
                                else
                                {
                                    obj = item.Parent.GetObjectReference(x);
                                }

                                return new ObjectItem(obj);
                            })
                .ToArray();

            var storageManager = IoC.Resolve<IStorageManager>(StorageAccountType.GoogleStorage);

            return storageManager.DownloadAsync(owner, items, targetPath, DownloadBehavior.IncludeVersions, null);
        }

        /// <summary>
        /// The context is captured here, before Task.Run, because the pool thread has no UI context
        /// of its own.
        /// </summary>
        public Task DeleteVersionsAsync(int[] indices)
        {
            var context = SynchronizationContext.Current;

            var item = Model.Items[0];
            // Pairs each index with its version so the index survives sorting; indices 1, 4 and 2
            // are processed as 4, 2 and 1.
            var versions = indices.Select(x => new Tuple<int, ObjectProperties>(x, Model.Versions[x]))
                .Select(x =>
                {
                    GsObject obj;

                    if (item.Parent == null)
                    {
                        obj = item.Bucket.GetObjectReference(x.Item2);
                    }
                    else
                    {
                        obj = item.Parent.GetObjectReference(x.Item2);
                    }

                    return new Tuple<int, GsObject>(x.Item1, obj);
                })
                .OrderByDescending(x => x.Item1)
                .ToArray();

            return Task.Run(async () =>
            {
                foreach (var version in versions)
                {
                    // A failed delete is swallowed: its entry stays in Model.Versions, and the
                    // loop goes on to the next version.
                    try
                    {
                        // Each reference carries its version, and the delete is asked to use that
                        // version id.
                        await version.Item2.DeleteAsync(useVersionId: true);

                        var idx = version.Item1;
                        // RemoveAt runs on the captured context so the list changes on the UI
                        // thread. Deletes run from the highest index down, so a removal never
                        // shifts a slot that is still to be removed.
                        context.Send(_ => Model.Versions.RemoveAt(idx), null);
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// Fetches properties off the UI thread; item.Properties is read after the await.
        /// </summary>
        public async Task LoadPropertiesAsync(GsObject item)
        {
            await Task.Run(async () => await item.GetPropertiesAsync());

            // Metadata is copied to the model when IsLive is unset or true; when it is false, the
            // model's metadata is left unchanged.
            if (!item.Properties.IsLive.HasValue || item.Properties.IsLive.Value)
            {
                Model.SetMetadata(item.Properties.Metadata);
            }
        }

        public async Task LoadVersionsAsync(GsObject item)
        {
            // Sorted newest LastModified first; the index arguments of the version methods refer
            // to this order.
            var versions = await Task.Run(async () => (await item.GetVersionsAsync()).OrderByDescending(x => x.LastModified).ToList());

            Model.SetVersions(versions);
        }

        /// <summary>
        /// Adds the total size of the selected items to Model.CalcLength. updateCallback runs
        /// before the work starts and again at the end unless the work was cancelled.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;
            var items = Model.Items;

            try
            {
                await Task.Run(() =>
                {
                    // A missing length counts as zero, so lengths 10, null and 5 add 15.
                    var length = items.Sum(x => x.Properties.Length ?? 0);

                    context.Send(
                                 _ =>
                                     {
                                         // The sum is applied on the UI thread only if no earlier
                                         // cancel was seen and cancelCallback does not ask to
                                         // stop.
                                         if (!token.IsCancellationRequested)
                                         {
                                             if (!cancelCallback() && Model != null)
                                             {
                                                 Model.CalcLength = (Model.CalcLength ?? 0) + length;
                                             }
                                             else
                                             {
                                                 // A cancel here makes the check below throw; the
                                                 // empty catch absorbs that, and the finally block
                                                 // then skips the final update.
                                                 token.Cancel();
                                             }
                                         }
                                     },
                                 null);

                    token.Token.ThrowIfCancellationRequested();
                }, 
                token.Token);
            }
            catch (Exception)
            {

            }
            finally
            {
                // Without a cancel, a CalcLength that is still null becomes 0, so the final update
                // always shows a number, even after an exception.
                if (!token.IsCancellationRequested)
                {
                    Model.CalcLength = Model.CalcLength ?? 0L;
                    updateCallback();
                }

                token.Dispose();
            }
        }

        /// <summary>
        /// Returns true when the save was cancelled and false otherwise, including when nothing was
        /// modified. Other exceptions reach the caller.
        /// </summary>
        public async Task<bool> SaveModel(OperationsProgressDialog dialog, ICloudItem parent)
        {
            var canceled = false;

            if (Model.IsModified)
            {
                var items = Model.Items;
                var context = SynchronizationContext.Current;
                var token = new CancellationTokenSource();

                try
                {
                    await Task.Run(async () =>
                    {
                        // Properties and metadata are written to every selected item; the ACL is
                        // written further down to the first item only.
                        if (Model.PropertiesModified || Model.MetadataModified)
                        {
                            context.Send(_ =>
                            {
                                // Dialog totals are set on the UI thread before any write starts;
                                // TotalValue 100 makes Value a percentage.
                                dialog.TotalSize = (ulong)items.Sum(x => x.Properties.Length ?? 0);
                                dialog.TotalCount = (ulong)items.Length;
                                dialog.TotalValue = 100;

                                dialog.Mode = OperationMode.Run;
                                dialog.ShowsTimeRemaining = true;

                                // With several items the user must confirm, and any answer other
                                // than Yes cancels before anything is written.
                                if (items.Length > 1 && TaskDialogMessageBox.Show(dialog.Handle, Resources.ApplyAttributesObjects, Resources.CloudXplorer, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
                                {
                                    token.Cancel();
                                }
                            },
                            null);

                            token.Token.ThrowIfCancellationRequested();

                            // Writes items in parallel, limited to TaskHelper.Dop at a time, and
                            // stops on the shared token.
                            await
                                ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length),
                                                   TaskHelper.Dop,
                                                   async index =>
                                                         {
                                                             var obj = items[index];

                                                             context.Send(_ =>
                                                             {
                                                                 dialog.ItemPath = string.Format(CultureInfo.CurrentCulture,
                                                                                                 "{0}:{1}",
                                                                                                 parent.Name,
                                                                                                 new GsStorageManager().GetRelativePath(new ObjectItem(obj), parent));

                                                                 // Send runs these updates one at a time on the UI
                                                                 // thread, so Count never races. Value is computed
                                                                 // before Count is raised: four items give 0, 25, 50
                                                                 // and 75.
                                                                 dialog.Value = dialog.Count * 100 / (ulong)items.Length;
                                                                 dialog.Count = dialog.Count + 1;

                                                                 if (dialog.IsCancelled)
                                                                 {
                                                                     token.Cancel();
                                                                 }
                                                             },
                                                             null);

                                                             token.Token.ThrowIfCancellationRequested();

                                                             // With several items, each is checked for existence
                                                             // and missing ones are skipped; a single item is
                                                             // written without the check.
                                                             if (items.Length == 1 || await obj.ExistsAsync())
                                                             {
                                                                 // If only metadata changed, an empty properties
                                                                 // object is sent. Otherwise each field takes the
                                                                 // model's value when its own flag is set and keeps
                                                                 // the object's current value when it is not.
                                                                 var properties = !Model.PropertiesModified
                                                                                      ? new ObjectProperties("properties")
                                                                                      : new ObjectProperties("properties")
                                                                                            {
                                                                                                ContentType = Model.ContentTypeModified ? Model.ContentType : obj.Properties.ContentType,
                                                                                                ContentEncoding = Model.ContentEncodingModified ? Model.ContentEncoding : obj.Properties.ContentEncoding,
                                                                                                ContentLanguage = Model.ContentLanguageModified ? Model.ContentLanguage : obj.Properties.ContentLanguage,
                                                                                                CacheControl = Model.CacheControlModified ? Model.CacheControl : obj.Properties.CacheControl,
                                                                                                ContentDisposition = Model.ContentDispositionModified ? Model.ContentDisposition : obj.Properties.ContentDisposition,
                                                                                            };

                                                                 if (Model.MetadataModified)
                                                                 {
                                                                     // Metadata is attached only when it was edited;
                                                                     // otherwise the properties object goes out without
                                                                     // the model's metadata.
                                                                     properties.Metadata = Model.Metadata;
                                                                 }

                                                                 await obj.SetPropertiesAsync(properties);

                                                                 NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ObjectItem(obj));
                                                             }
                                                         }, 
                                                   token.Token);
                        }

                        if (Model.MetadataModified)
                        {
                            // Reapplies the saved metadata to the model once every item has been
                            // written.
                            Model.SetMetadata(Model.Metadata);
                        }

                        if (Model.AclModified)
                        {
                            // The ACL is applied to the first selected item alone, even when
                            // several are selected.
                            var obj = Model.Items[0];

                            context.Send(_ =>
                            {
                                dialog.TotalCount = 1;

                                dialog.Mode = OperationMode.Run;
                                dialog.ItemPath = string.Format(CultureInfo.CurrentCulture,
                                                                "{0}:{1}",
                                                                parent.Name,
                                                                new GsStorageManager().GetRelativePath(new ObjectItem(obj), parent));

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);

                            // A cancel raised in the dialog stops the save before the ACL is sent.
                            token.Token.ThrowIfCancellationRequested();

                            await obj.SetAclAsync(Model.Acl);

                            // Reapplies the saved ACL to the model after the write succeeds.
                            Model.SetAcl(Model.Acl);
                        }
                    }, 
                    token.Token);
    
                    // Cleared only when every step finished without an exception, so a failed or
                    // cancelled save leaves the model marked as modified.
                    Model.IsModified = false;
                }
                catch (OperationCanceledException)
                {
                    // A cancel that did not come from this token is rethrown instead of being
                    // reported as a user cancel.
                    if (!token.IsCancellationRequested)
                    {
                        throw;
                    }
                }
                finally
                {
                    // The token's state is the only cancel signal, and it is read in finally
                    // after the cancel exception has been caught.
                    if (token.IsCancellationRequested)
                    {
                        canceled = true;
                    }

                    // The token is disposed whether the save finished, was cancelled or threw.
                    token.Dispose();
                }
            }

            return canceled;
        }
    }
}
