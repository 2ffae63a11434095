/*
 * Backs a properties dialog for one or more cloud files: the constructor builds a model from the
 * selection, and the async methods load properties and metadata, total the file lengths and write
 * edits back. Heavy work runs on thread-pool tasks, while model, dialog and message-box updates
 * are marshaled back with Send on the SynchronizationContext captured at call time. CalcLength and
 * SaveModel follow the same cancel pattern. A UI callback cancels a local CancellationTokenSource,
 * the next ThrowIfCancellationRequested ends the task, and the finally block reads the token to
 * decide the outcome.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class FilePropertiesController
    {
        /// <summary>
        /// Assigned only in the constructor, so every method works on the same model and item
        /// array.
        /// </summary>
        public FilePropertiesModel Model { get; private set; }

        public FilePropertiesController(ICloudItem[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // The read-only flag comes from the first item's storage account alone, and an empty
            // array fails here on items[0].
            Model = new FilePropertiesModel(items[0].StorageAccount.IsReadOnly);

            // Every item must be a FileItem, or Cast throws when ToArray enumerates it.
            Model.SetItems(items[0].GetParent(), 
                items.Cast<FileItem>().Select(x => x.File).ToArray());
        }

        public Task GetPropertiesAsync(File file)
        {
            // The fetch runs on a pool thread, and the returned task completes when it finishes,
            // with no value.
            return Task.Run(async () =>
            {
                await file.GetPropertiesAsync();
            });
        }

        public async Task LoadMetadataAsync(File file)
        {
            // Only the fetch runs off the caller's thread; after the await, SetMetadata runs back
            // on the caller's context.
            NameValueCollection metadata = await Task.Run(async () => await file.GetMetadataAsync());
            Model.SetMetadata(metadata);
        }

        /// <summary>
        /// Adds the summed lengths to any existing Model.CalcLength, treating null as 0, then calls
        /// updateCallback once before and, unless canceled, once after. For example, null with
        /// lengths 10 and 20 gives 30.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            var token = new CancellationTokenSource();

            var context = SynchronizationContext.Current;

            File[] items = Model.Items;

            try
            {
                await Task.Run(() =>
                {
                    // Sums the Properties.Length values already held by each file, on the pool
                    // thread.
                    long size = items.Sum(x => x.Properties.Length);

                    // Send blocks the worker until the UI callback returns, so any cancel it makes
                    // is seen by the check after it.
                    context.Send(_ =>
                    {
                        if (!token.IsCancellationRequested)
                        {
                            if (!cancelCallback() && Model != null)
                            {
                                Model.CalcLength = (Model.CalcLength ?? 0) + size;
                            }
                            else
                            {
                                // Reached when cancelCallback returns true or Model is null, and
                                // the sum is then dropped.
                                token.Cancel();
                            }
                        }
                    }, null);

                    // A cancel here is swallowed by the empty catch, as is any other exception,
                    // such as one from the sum.
                    token.Token.ThrowIfCancellationRequested();
                }, token.Token);
            }
            catch (Exception)
            {
            }
            finally
            {
                // After a cancel the model is left as is and updateCallback is not called a second
                // time.
                if (!token.IsCancellationRequested)
                {
                    // After a swallowed failure CalcLength may still be null, so it is set to 0
                    // and the display gets a number.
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
        /// Returns true only when the token was canceled, whether by the confirmation prompt or by
        /// the dialog; it returns false when nothing was modified or the save completed.
        /// </summary>
        public async Task<bool> SaveModel(OperationsProgressDialog dialog, ICloudItem parent)
        {
            bool canceled = false;

            // An unmodified model returns false at once without touching the dialog.
            if (Model.IsModified)
            {
                var context = SynchronizationContext.Current;

                File[] items = Model.Items;

                var token = new CancellationTokenSource();

                try
                {
                    await Task.Run(async () =>
                    {
                        // Properties are written to every selected file before metadata, and a
                        // cancel during this pass skips the metadata step.
                        if (Model.PropertiesModified)
                        {
                            context.Send(_ =>
                            {
                                // The lengths are summed as long, then the total is
                                // cast to ulong for the dialog.
                                dialog.TotalSize = (ulong)items.Sum(x => x.Properties.Length);
                                dialog.TotalCount = (ulong)items.Length;
                                // Progress is shown as a percentage, so the maximum is fixed at
                                // 100.
                                dialog.TotalValue = 100;
                                dialog.Mode = OperationMode.Run;
                                dialog.ShowsTimeRemaining = true;

                                // Only a multi-file save asks for confirmation; any answer but Yes
                                // cancels the token.
                                if (items.Length > 1)
                                {
                                    if (TaskDialogMessageBox.Show(dialog.Handle,
                                        Resources.ApplyAttributesFiles, Resources.CloudXplorer,
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                                    {
                                        token.Cancel();
                                    }
                                }
                            }, null);

                            // Throws out of Task.Run. The catch below turns it into a canceled
                            // result after the finally block runs.
                            token.Token.ThrowIfCancellationRequested();

                            // Indices are processed in parallel with at most TaskHelper.Dop at a
                            // time, and the shared token stops pending ones after a cancel.
                            await ParallelHelper.ForEachAsync(
                                Enumerable.Range(0, items.Length),
                                TaskHelper.Dop,
                                async index =>
                                {
                                    File file = items[index];

                                    context.Send(_ =>
                                    {
                                        dialog.ItemPath = string.Format(
                                            "{0}:{1}",
                                            parent.Name,
                                            new StorageManager().GetRelativePath(
                                                new FileItem(file),
                                                parent));

                                        // Value uses Count before it is increased, so with 4 files
                                        // the starts show 0, 25, 50 and 75. Send runs these
                                        // updates one at a time on the UI thread, so Count is not
                                        // raced.
                                        dialog.Value = dialog.Count * 100 / (ulong)items.Length;
                                        dialog.Count++;

                                        if (dialog.IsCancelled)
                                        {
                                            token.Cancel();
                                        }
                                    }, null);

                                    // Checked after each progress update, so a dialog cancel stops
                                    // this file before it is written.
                                    token.Token.ThrowIfCancellationRequested();

                                    // Make sure the file is still there.
                                    if (items.Length == 1 || await file.ExistsAsync())
                                    {
                                        // Only fields the user changed are replaced; the rest keep
                                        // each file's own current values, so mixed selections are
                                        // not flattened.
                                        var properties = new FileProperties("properties")
                                        {
                                            ContentType = Model.ContentTypeModified ?
                                                Model.ContentType :
                                                file.Properties.ContentType,
                                            ContentEncoding = Model.ContentEncodingModified ?
                                                Model.ContentEncoding :
                                                file.Properties.ContentEncoding,
                                            ContentLanguage = Model.ContentLanguageModified ?
                                                Model.ContentLanguage :
                                                file.Properties.ContentLanguage,
                                            CacheControl = Model.CacheControlModified ?
                                                Model.CacheControl :
                                                file.Properties.CacheControl,
                                            ContentDisposition = Model.ContentDispositionModified ?
                                                Model.ContentDisposition :
                                                file.Properties.ContentDisposition,
                                        };

                                        await file.SetPropertiesAsync(properties);

                                        // Sent once per written file, after its properties are
                                        // set.
                                        NotificationManager.ChangeNotify(
                                            NotificationEvent.ItemChanged,
                                            new FileItem(file));
                                    }
                                },
                                token.Token);
                        }

                        if (Model.MetadataModified)
                        {
                            // Metadata is written to the first item only, even when several are
                            // selected.
                            File item = Model.Items[0];

                            context.Send(_ =>
                            {
                                dialog.TotalCount = 1;
                                dialog.Mode = OperationMode.Run;
                                dialog.ItemPath = string.Format(
                                    "{0}:{1}",
                                    parent.Name,
                                    new StorageManager().GetRelativePath(
                                        new FileItem(item),
                                        parent));
                            }, null);

                            await item.SetMetadataAsync(Model.Metadata);

                            NotificationManager.ChangeNotify(
                                NotificationEvent.ItemChanged,
                                new FileItem(item));

                            // Passes the saved collection back through SetMetadata, the same call
                            // used after loading.
                            Model.SetMetadata(Model.Metadata);
                        }
                    }, token.Token);

                    // Reached only when the whole task completes, so a canceled or failed save
                    // leaves the model marked modified.
                    Model.IsModified = false;
                }
                catch (OperationCanceledException)
                {
                    // Cancellations not caused by this token are rethrown, and other exceptions
                    // pass straight out, since they aren't caught here.
                    if (!token.IsCancellationRequested)
                    {
                        throw;
                    }
                }
                finally
                {
                    // The token state, not the exception, decides the result, so both the prompt's
                    // No and a dialog cancel return true.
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
