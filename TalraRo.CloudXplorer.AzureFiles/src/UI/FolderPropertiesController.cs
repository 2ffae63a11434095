/*
 * Backs a properties view for one or more Azure Files folders and files: it builds a
 * FolderPropertiesModel from the selection, loads folder properties and metadata off the calling
 * thread, totals file sizes, and writes changed settings back to storage. CalcLength and SaveModel
 * capture SynchronizationContext.Current and call Send on it from worker code, so they must start
 * on a thread that has a context, normally the UI thread. Each of those two methods owns one
 * CancellationTokenSource, cancelled from the UI side and checked on the worker side, and disposes
 * it before returning. All methods read and write the shared Model.
 */
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.Common.Infrastructure;
using System.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureFiles.Properties;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class FolderPropertiesController
    {
        public FolderPropertiesModel Model { get; private set; }

        /// <summary>
        /// Only items that are FolderItem are unwrapped to their Folder; every other item is cast
        /// to FileItem, so any other ICloudItem type throws InvalidCastException. An empty array
        /// throws on items[0], and the read-only flag and the parent both come from the first item
        /// alone.
        /// </summary>
        public FolderPropertiesController(ICloudItem[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            this.Model = new FolderPropertiesModel(items[0].StorageAccount.IsReadOnly);
            this.Model.SetItems(items[0].GetParent(), (from x in items
                                                       select (object)(x is FolderItem ? ((FolderItem)x).Folder : ((FileItem)x).File)).ToArray());
        }

        public Task GetPropertiesAsync(TalraRo.CloudXplorer.AzureFiles.Infrastructure.Folder folder)
        {
            // The fetch runs on the thread pool, and the returned task completes when it has
            // finished; nothing is written to Model here.
            return Task.Run(async () =>
            {
                await folder.GetPropertiesAsync();
            });
        }

        public async Task LoadMetadataAsync(TalraRo.CloudXplorer.AzureFiles.Infrastructure.Folder folder)
        {
            var result = await Task.Run(async () =>
            {
                return await folder.GetMetadataAsync();
            });
            // This runs after the await, so when the caller has a synchronization context the
            // model is updated back on the caller's thread.
            this.Model.SetMetadata(result);
        }

        /// <summary>
        /// The total is built up in Model.CalcLength, and updateCallback runs once before the work
        /// starts and once at the end unless the run was cancelled.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;

            var items = this.Model.Items;
            try
            {
                // Query the size data asynchronously and then update the UI.

                await Task.Run(async () =>
                {
                    // A folder counts as the sum of every file in its hierarchy. For example, a
                    // file of 100 bytes plus a folder holding files of 50 and 200 bytes ends with
                    // CalcLength at 350.
                    foreach (var blob in items)
                    {
                        long length = 0;
                        if (blob is File)
                        {
                            length = ((File)blob).Properties.Length;
                        }
                        else if(blob is Folder)
                        {
                            var folder = (Folder)blob;
                            var files = await folder.ListFilesHierarchyAsync();
                            foreach (var file in files.OfType<File>())
                            {
                                length += file.Properties.Length;
                            }
                        }

                        // Zero-length items skip the UI round trip. Send blocks this worker until
                        // the delegate has run on the captured context, so each increment is
                        // applied before the next item is read.
                        if (length > 0)
                        {
                            context.Send(_ =>
                            {
                                if (!token.IsCancellationRequested)
                                {
                                    // A true from cancelCallback, or a null Model, turns this
                                    // update into a cancellation instead of an addition.
                                    if (!cancelCallback() && this.Model != null)
                                    {
                                        // A null nullable plus a number stays null, so the total
                                        // must be seeded with zero before the first addition.
                                        if (!this.Model.CalcLength.HasValue)
                                        {
                                            this.Model.CalcLength = 0L;
                                        }

                                        this.Model.CalcLength += length;
                                    }
                                    else
                                    {
                                        token.Cancel();
                                    }
                                }
                            }, null);
                        }

                        // Checked after every item, so a cancellation set inside the Send above
                        // stops the loop before the next folder is listed.
                        token.Token.ThrowIfCancellationRequested();
                    }
                }, token.Token);
            }
            catch (Exception) { }
            finally
            {
                if (!token.IsCancellationRequested)
                {
                    // A total that was never set, for example when every item had zero length, is
                    // shown as zero rather than left empty.
                    if (!this.Model.CalcLength.HasValue)
                    {
                        this.Model.CalcLength = 0L;
                    }
                    updateCallback();
                }

                token.Dispose();
            }
        }

        /// <summary>
        /// Returns false without any storage call when nothing in the model was modified, and
        /// otherwise returns true only when the token was cancelled. Properties, metadata and
        /// default attributes are applied in that order, each only when its own flag is set.
        /// </summary>
        public async Task<bool> SaveModel(OperationsProgressDialog dialog, ICloudItem parent)
        {
            bool canceled = false;
            if (this.Model.IsModified)
            {
                var items = this.Model.Items;
                var context = System.Threading.SynchronizationContext.Current;
                var token = new CancellationTokenSource();

                try
                {
                    await Task.Run(async () =>
                    {
                        // Apply the properties to the blobs and folders.

                        if (this.Model.PropertiesModified)
                        {
                            // Gather work items.

                            var workItems = new List<File>();
                            // Folders are expanded to every file in their hierarchy, so properties
                            // are always set per file and never on a folder itself.
                            foreach (var item in items)
                            {
                                if (item is File)
                                {
                                    workItems.Add((File)item);
                                }
                                else if(item is Folder)
                                {
                                    var folder = (Folder)item;
                                    var files = await folder.ListFilesHierarchyAsync();
                                    foreach (var file in files.OfType<File>())
                                    {
                                        workItems.Add(file);
                                    }
                                }
                                token.Token.ThrowIfCancellationRequested();
                            }

                            // Set dialog properties.

                            context.Send(_ =>
                            {
                                // Value is kept as a percentage, which is why TotalValue is fixed
                                // at 100 while the size and count describe the files.
                                dialog.TotalSize = (ulong)workItems.Sum(y => y.Properties.Length);
                                dialog.TotalCount = (ulong)workItems.Count;
                                dialog.TotalValue = 100;
                                dialog.Mode = OperationMode.Run;
                                dialog.ShowsTimeRemaining = true;

                                // Any answer other than Yes cancels the token, and the check after
                                // this Send then ends the whole save before any file is changed.
                                if (TaskDialogMessageBox.Show(dialog.Handle, Resources.ApplyAttributesFolders, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
                                {
                                    token.Cancel();
                                }
                            }, null);

                            token.Token.ThrowIfCancellationRequested();

                            // Apply properties to files.

                            await ParallelHelper.ForEachAsync(
                                Enumerable.Range(0, workItems.Count),
                                TaskHelper.Dop,
                                async index =>
                                {
                                    var file = workItems[index];

                                    // Count is read and incremented inside Send on the captured
                                    // context, which serializes it across the parallel workers.
                                    // With 4 files the values shown are 0, 25, 50 and 75 before
                                    // each file is processed.
                                    context.Send(_ =>
                                    {
                                        dialog.ItemPath = string.Format(@"{0}:{1}", parent.Name, new StorageManager().GetRelativePath(new FileItem(file), parent));
                                        dialog.Value = (dialog.Count * 100) / (ulong)workItems.Count;
                                        dialog.Count++;

                                        if (dialog.IsCancelled)
                                        {
                                            token.Cancel();
                                        }
                                    }, null);

                                    token.Token.ThrowIfCancellationRequested();

                                    // Files removed since they were listed are skipped without an
                                    // error. Each property keeps the file's current value unless
                                    // its own Modified flag is set in the model.
                                    if (await file.ExistsAsync())
                                    {
                                        // Update properties.

                                        await file.SetPropertiesAsync(new FileProperties("properties")
                                        {
                                            ContentType = this.Model.ContentTypeModified ? this.Model.ContentType : file.Properties.ContentType,
                                            ContentEncoding = this.Model.ContentEncodingModified ? this.Model.ContentEncoding : file.Properties.ContentEncoding,
                                            ContentLanguage = this.Model.ContentLanguageModified ? this.Model.ContentLanguage : file.Properties.ContentLanguage,
                                            CacheControl = this.Model.CacheControlModified ? this.Model.CacheControl : file.Properties.CacheControl,
                                            ContentDisposition = this.Model.ContentDispositionModified ? this.Model.ContentDisposition : file.Properties.ContentDisposition,
                                        });

                                        // Raise event.

                                        NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new FileItem(file));
                                    }
                                },
                                token.Token);
                        }

                        // Apply the metadata to the folder.

                        if (this.Model.MetadataModified)
                        {
                            // The cast requires the first selected item to be a Folder and throws
                            // InvalidCastException otherwise; only that one folder receives the
                            // metadata.
                            var folder = (Folder)this.Model.Items[0];

                            context.Send(_ =>
                            {
                                dialog.TotalCount = 1;
                                dialog.Mode = OperationMode.Run;
                                dialog.ItemPath = string.Format(@"{0}:{1}", parent.Name, new StorageManager().GetRelativePath(new FolderItem(folder), parent));
                            }, null);

                            await folder.SetMetadataAsync(this.Model.Metadata);

                            // The values just written are passed back through the model's setter.
                            // This call, like the setter calls below, runs on the worker thread
                            // rather than through Send.
                            this.Model.SetMetadata(this.Model.Metadata);
                        }

                        // Apply the default attributes to the folder.

                        if (this.Model.DefAttrModified)
                        {
                            var folder = (Folder)this.Model.Items[0];

                            context.Send(_ =>
                            {
                                dialog.TotalCount = 1;
                                dialog.Mode = OperationMode.Run;
                                dialog.ItemPath = string.Format(@"{0}:{1}", parent.Name, new StorageManager().GetRelativePath(new FolderItem(folder), parent));
                            }, null);

                            var defAttrs = new DefaultAttributes()
                            {
                                ContentType = this.Model.DefAttrContentType,
                                ContentEncoding = this.Model.DefAttrContentEncoding,
                                ContentLanguage = this.Model.DefAttrContentLanguage,
                                CacheControl = this.Model.DefAttrCacheControl,
                                ContentDisposition = this.Model.DefAttrContentDisposition
                            };

                            // Default attributes are stored through the DefaultAttributesManager
                            // resolved from IoC, keyed by a cloud item that the Azure Files item
                            // factory creates for this folder, not by a storage call on the
                            // folder.
                            IoC.Resolve<DefaultAttributesManager>().Set(
                                IoC.Resolve<ICloudItemFactory>(StorageAccountType.AzureFiles).CreateItem(folder),
                                defAttrs);

                            // Update model.

                            this.Model.SetDefAttrContentType(this.Model.DefAttrContentType);
                            this.Model.SetDefAttrContentEncoding(this.Model.DefAttrContentEncoding);
                            this.Model.SetDefAttrContentLanguage(this.Model.DefAttrContentLanguage);
                            this.Model.SetDefAttrCacheControl(this.Model.DefAttrCacheControl);
                            this.Model.SetDefAttrContentDisposition(this.Model.DefAttrContentDisposition);
                        }
                    }, token.Token);
                }
                catch (OperationCanceledException)
                {
                    // A cancellation that this method's token did not request is rethrown to the
                    // caller.
                    if (!token.IsCancellationRequested)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Unlike CalcLength, only a requested cancellation is caught here. A storage
                    // error propagates to the caller after the token is disposed, so the return
                    // value reports a cancel when the user cancelled the operation.
                    if (token.IsCancellationRequested)
                    {
                        // Operation canceled.

                        canceled = true;
                    }

                    token.Dispose();
                }
            }

            return canceled;
        }
    }
}
