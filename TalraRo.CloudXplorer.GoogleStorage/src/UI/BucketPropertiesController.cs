/*
 * Shows and saves properties for one or more selected storage buckets through a shared
 * BucketPropertiesModel. The constructor fills the model from the selection. Each Load method
 * fetches one group of settings on the thread pool, then writes it to the model after the await.
 * CalcLength and SaveModel walk every object in the selected buckets on a worker thread, sending
 * model and dialog updates back to the captured SynchronizationContext. Saving writes object-level
 * changes to every selected bucket's objects, but bucket-level settings go only to the first
 * bucket in the model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    internal class BucketPropertiesController
    {
        public BucketPropertiesModel Model { get; private set; }

        /// <summary>
        /// Every element must be a BucketItem or the cast throws InvalidCastException. An empty
        /// array fails at items[0]. The read-only flag and the item passed to SetItems come only
        /// from the first element, while all buckets go to the model.
        /// </summary>
        public BucketPropertiesController(TalraRo.CloudXplorer.Common.Storage.ICloudItem[] items)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            Model = new BucketPropertiesModel(items[0].StorageAccount.IsReadOnly);
            Model.SetItems(items[0], items.Select(x => ((BucketItem)x).Bucket).ToArray());
        }

        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        public async Task LoadPermissionsAsync(GsBucket bucket)
        {
            // The fetch runs on the thread pool. The continuation resumes on the caller's context,
            // so the model is updated on the UI thread when called from there.
            var acl = await Task.Run(async () => await bucket.GetAclAsync(null));
            Model.SetAcl(acl);
        }

        public async Task LoadAdvancedPropertiesAsync(GsBucket bucket)
        {
            var status = await Task.Run(async () => await bucket.GetVersioningAsync());
            // Any status other than Enabled, including Suspended, is shown as versioning off.
            Model.SetVersioning(status == GsVersioningStatus.Enabled);
        }

        public async Task LoadWebsiteAsync(GsBucket bucket)
        {
            var config = await Task.Run(async () => await bucket.GetWebsiteAsync());
            Model.SetWebsiteConfig(config);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<System.Collections.Generic.IEnumerable<GsBucket>> LoadLoggingAsync(GsBucket bucket)
        {
            // The logging config and the bucket list are fetched together in one background task
            // and returned as an anonymous pair. This way only the model update happens back on
            // the caller's context.
            var result = await Task.Run(async () =>
            {
                var config = await bucket.GetLoggingAsync();

                // The bucket list covers the whole account, not just the selection, and is handed
                // back to the caller rather than stored in the model.
                var storage = new GsStorage(bucket.Account);
                var buckets = await storage.ListBucketsAsync();

                return new { Config = config, Buckets = buckets };
            });

            Model.SetLoggingConfig(result.Config);
            return result.Buckets;
        }

        public async Task GetStorageClassAsync(GsBucket bucket)
        {
            var storageClass = await Task.Run(async () => await bucket.GetStorageClassAsync());
            Model.SetStorageClass(storageClass);
        }

        /// <summary>
        /// updateCallback runs once before the scan and once after a scan that was not cancelled.
        /// cancelCallback is polled on the UI context each time a bucket adds bytes. A true result
        /// cancels the token, and the worker stops after the current bucket.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            var token = new System.Threading.CancellationTokenSource();
            // Captured on the calling thread so the worker can marshal totals back. Any bucket
            // with a nonzero size needs a non-null context here, so the call must come from a
            // thread that has one.
            var context = SynchronizationContext.Current;
            var items = Model.Items;
            try
            {
                await Task.Run(async () =>
                    {
                        foreach (var item in items)
                        {
                            // The total is kept per bucket, so the model is touched once per
                            // bucket rather than once per object. For example, buckets holding 10
                            // and 0 bytes produce one Send that adds 10, and the empty bucket
                            // sends nothing.
                            long length = 0;

                            var results = await item.ListObjectsHierarchyAsync();
                            foreach (var obj in results.OfType<GsObject>())
                            {
                                if (!obj.IsPlaceholder)
                                    length += obj.Properties.Length.GetValueOrDefault();
                            }

                            if (length > 0)
                            {
                                // Send is synchronous, so the worker waits until the UI has added
                                // this bucket's bytes before moving to the next bucket.
                                context.Send(
                                    _ =>
                                    {
                                        if (!token.IsCancellationRequested)
                                        {
                                            if (!cancelCallback() && Model != null)
                                            {
                                                // CalcLength stays null until the first non-empty
                                                // bucket arrives, so it must be seeded with zero
                                                // before the addition.
                                                if (!Model.CalcLength.HasValue)
                                                    Model.CalcLength = 0L;

                                                Model.CalcLength = Model.CalcLength + length;
                                            }
                                            else
                                            {
                                                token.Cancel();
                                            }
                                        }
                                    },
                                null);
                            }

                            // Cancellation is checked only between buckets, so a bucket already
                            // being listed is finished first.
                            token.Token.ThrowIfCancellationRequested();
                        }
                    },
                token.Token);
            }
            catch (Exception)
            {
                // OK.
            }
            finally
            {
                if (!token.IsCancellationRequested)
                {
                    // If every bucket was empty, no Send ever ran, so zero is stored to show a
                    // finished result instead of null.
                    if (!Model.CalcLength.HasValue)
                        Model.CalcLength = 0L;

                    updateCallback();
                }

                token.Dispose();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task<bool> SaveModel(OperationsProgressDialog dialog)
        {
            bool canceled = false;

            // An unmodified model returns false without any network calls.
            if (Model.IsModified)
            {
                var items = Model.Items;
                var context = SynchronizationContext.Current;
                CancellationTokenSource token = new CancellationTokenSource();
                try
                {
                    await Task.Run(async () =>
                        {
                            // The per-object pass runs when properties changed, or when the ACL
                            // changed and should also be applied to contained objects. Otherwise
                            // only the bucket-level settings below are written.
                            if (Model.PropertiesModified || (Model.AclModified && Model.PermissionsApplyAll))
                            {
                                // Begin by compiling list of objects to update.
                                var workItems = new System.Collections.Generic.List<GsObject>();
                                foreach (var item in items)
                                {
                                    var results = await item.ListObjectsHierarchyAsync();
                                    foreach (var obj in results.OfType<GsObject>())
                                        if (!obj.IsPlaceholder)
                                            workItems.Add(obj);

                                    // Checked after each bucket's listing, so a cancellation
                                    // during this phase can stop before every bucket has been
                                    // listed.
                                    token.Token.ThrowIfCancellationRequested();
                                }

                                // Then set up progress indicator.
                                context.Send(
                                    _ =>
                                    {
                                        // TotalValue is set to 100 because Value is reported as a
                                        // percentage of items processed, not of bytes.
                                        dialog.TotalSize = (ulong)workItems.Sum(y => y.Properties.Length.GetValueOrDefault());
                                        dialog.TotalCount = (ulong)workItems.Count;
                                        dialog.TotalValue = 100;
                                        dialog.Mode = Common.Interop.OperationMode.Run;
                                        dialog.ShowsTimeRemaining = true;

                                        // With more than one bucket selected, the user must
                                        // confirm. Closing the box or choosing No cancels the
                                        // whole save before any object is changed.
                                        if (items.Length > 1 &&
                                            TaskDialogMessageBox.Show(
                                                dialog.Handle,
                                                Resources.ApplyAttributesBuckets,
                                                Resources.CloudXplorer,
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question) != DialogResult.Yes)
                                        {
                                            token.Cancel();
                                        }
                                    },
                                null);

                                token.Token.ThrowIfCancellationRequested();

                                // Finally, update objects.
                                await ParallelHelper.ForEachAsync(
                                        Enumerable.Range(0, workItems.Count),
                                        TaskHelper.Dop,
                                        async index =>
                                        {
                                            // Work is spread over indexes so that ParallelHelper
                                            // can run up to TaskHelper.Dop updates at once, all
                                            // from the same list built above.
                                            var obj = workItems[index];

                                            context.Send(
                                                _ =>
                                                    {
                                                        dialog.ItemPath = string.Format(
                                                            "{0}:{1}",
                                                            obj.Bucket.Name,
                                                            obj.Path);

                                                        // Value is computed from Count before the increment,
                                                        // so with 4 objects the dialog shows 0, 25, 50 and
                                                        // 75 as each object starts. Because Send runs on the
                                                        // UI context, Count updates are serialized even with
                                                        // parallel workers.
                                                        dialog.Value = dialog.Count * 100 / (ulong)workItems.Count;
                                                        dialog.Count++;
                                                        if (dialog.IsCancelled)
                                                            token.Cancel();
                                                    },
                                            null);

                                            var ct = token.Token;
                                            // The token is checked after the dialog update, so
                                            // pressing cancel in the dialog stops this object and
                                            // any later ones that have not started.
                                            ct.ThrowIfCancellationRequested();

                                            // The existence check is skipped when only the ACL
                                            // changed. An object that no longer exists gets no
                                            // property write.
                                            bool exists = Model.PropertiesModified && await obj.ExistsAsync();

                                            if (exists)
                                            {
                                                // Each header takes the model's value only when that
                                                // header was edited, and otherwise keeps the
                                                // object's current value. This lets a multi-object
                                                // edit change a single header without overwriting
                                                // the others.
                                                await obj.SetPropertiesAsync(

                                                    new ObjectProperties("properties")
                                                        {
                                                            ContentType = Model.ContentTypeModified ? Model.ContentType : obj.Properties.ContentType,
                                                            ContentEncoding = Model.ContentEncodingModified ? Model.ContentEncoding : obj.Properties.ContentEncoding,
                                                            ContentLanguage = Model.ContentLanguageModified ? Model.ContentLanguage : obj.Properties.ContentLanguage,
                                                            CacheControl = Model.CacheControlModified ? Model.CacheControl : obj.Properties.CacheControl,
                                                            ContentDisposition = Model.ContentDispositionModified ? Model.ContentDisposition : obj.Properties.ContentDisposition,
                                                        });
                                            }

                                            if (Model.AclModified)
                                            {
                                                await obj.SetAclAsync(Model.Acl);
                                            }

                                            // Raised per object so that open views can refresh the
                                            // item after its update.
                                            NotificationManager.ChangeNotify(
                                                NotificationEvent.ItemChanged,
                                                new ObjectItem(obj));
                                        },
                                    token.Token);
                            }

                            // Bucket-level settings such as ACL, logging, website and versioning
                            // are written to the first selected bucket only.
                            var bucket = Model.Items[0];

                            context.Send(
                                _ =>
                                {
                                    // The dialog is reset to a single step for the bucket-level
                                    // writes, which are reported as the bucket's root path.
                                    dialog.TotalCount = 1;
                                    dialog.Mode = Common.Interop.OperationMode.Run;
                                    dialog.ItemPath = string.Format("{0}:{1}", bucket.Name, Resources.Root);
                                    if (dialog.IsCancelled)
                                        token.Cancel();
                                },
                            null);

                            token.Token.ThrowIfCancellationRequested();

                            if (Model.AclModified)
                            {
                                await bucket.SetAclAsync(Model.Acl, null);
                                // After each successful write, the saved value is passed back
                                // through the model's setter, as the Load methods do.
                                Model.SetAcl(Model.Acl);
                            }

                            if (Model.LoggingConfigModified)
                            {
                                await bucket.PutLoggingAsync(Model.LoggingConfig);
                                Model.SetLoggingConfig(Model.LoggingConfig);
                            }

                            if (Model.WebsiteConfigModified)
                            {
                                await bucket.PutWebsiteAsync(Model.WebsiteConfig);
                                Model.SetWebsiteConfig(Model.WebsiteConfig);
                            }

                            if (Model.VersioningModified)
                            {
                                // Turning versioning off maps to Suspended, since a value of false
                                // is sent as Suspended.
                                await bucket.PutVersioningAsync(Model.Versioning ? GsVersioningStatus.Enabled : GsVersioningStatus.Suspended);
                                Model.SetVersioning(Model.Versioning);
                            }
                        },

                    token.Token);

                    // Only reached when the background task completed. Because there is no catch,
                    // a failed or cancelled save throws out of this method with the model still
                    // marked modified.
                    Model.IsModified = false;
                }
                finally
                {
                    // The finally block runs on both success and exception paths, so the token is
                    // always disposed. The true result is returned only when cancellation was
                    // requested but no exception escaped.
                    if (token.IsCancellationRequested)
                        canceled = true;

                    token.Dispose();
                }
            }

            return canceled;
        }
    }
}
