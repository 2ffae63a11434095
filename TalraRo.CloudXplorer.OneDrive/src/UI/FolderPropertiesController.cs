/*
 * Builds the model for a folder properties view from the selected cloud items and totals their
 * sizes on a background task. The constructor unwraps each item into its underlying folder or file
 * object and records the first item's parent. CalcLength then walks those objects on a worker
 * task. It reads file lengths directly and fetches folder sizes from the service. Each positive
 * length is sent back to the caller's synchronization context and added to Model.CalcLength there.
 * The caller's cancel callback is checked on that same thread, and when it fires it cancels a
 * shared token that ends the loop after the current item.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using System.Threading;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    internal class FolderPropertiesController
    {
        public FolderPropertiesModel Model { get; private set; }

        /// <summary>
        /// The array must hold at least one element, because items[0] supplies the parent. Each
        /// element must be a FolderItem or a FileItem; any other type fails the cast in the
        /// projection.
        /// </summary>
        public FolderPropertiesController(ICloudItem[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            Model = new FolderPropertiesModel();
            Model.SetItems(items[0].GetParent(), 
                items.Select(x => x is FolderItem ? ((FolderItem)x).Folder : (object)((FileItem)x).File).ToArray());
        }

        /// <summary>
        /// The view is refreshed only twice, here at the start and once in the finally block. The
        /// additions made per item are not pushed to the view until the end.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            var token = new CancellationTokenSource();
            // The context is captured on the calling thread before Task.Run, so every Send below
            // runs the model update back on that thread rather than on the worker.
            var context = SynchronizationContext.Current;

            var items = Model.Items;

            try
            {
                await Task.Run(async () =>
                    {
                        foreach (var item in items)
                        {
                            long length = 0;

                            if (item is File)
                            {
                                var file = (File)item;
                                length = file.Properties.Length.GetValueOrDefault();
                            }
                            else if (item is Folder)
                            {
                                var folder = (Folder)item;
                                try
                                {
                                    // The folder is re-fetched to obtain its size. A
                                    // OneDriveStorageException is swallowed, so a folder that
                                    // fails contributes 0 and the loop moves on.
                                    folder = await folder.GetPropertiesAsync();
                                    
                                    if (folder != null)
                                    {
                                        length = folder.Properties.Size.GetValueOrDefault();
                                    }
                                }
                                catch (OneDriveStorageException)
                                {
                                }
                            }

                            if (length > 0)
                            {
                                // Send blocks the worker until the delegate has run. This keeps
                                // all model mutation on the captured thread and ensures that any
                                // token.Cancel made inside the delegate is visible to the check
                                // after it.
                                context.Send(_ =>
                                    {
                                        if (!token.IsCancellationRequested)
                                        {
                                            if (!cancelCallback() && Model != null)
                                            {
                                                // A null total is treated as zero before the first
                                                // addition. For lengths 100 and 250, CalcLength goes
                                                // null, then 0, then 100, then 350.
                                                if (!Model.CalcLength.HasValue)
                                                {
                                                    Model.CalcLength = 0;
                                                }

                                                Model.CalcLength = Model.CalcLength + length;
                                            }
                                            else
                                            {
                                                token.Cancel();
                                            }
                                        }
                                    }, null);
                            }

                            // Cancellation surfaces as OperationCanceledException, which the empty
                            // catch below absorbs along with any other failure.
                            token.Token.ThrowIfCancellationRequested();
                        }
                    }, 
                token.Token);
            }
            catch(Exception)
            {
            }
            finally
            {
                // When the run was not cancelled, a total that is still null, because no item had
                // a positive length, becomes 0, so the view shows a size rather than a pending
                // state.
                if (!token.IsCancellationRequested)
                {
                    if (!Model.CalcLength.HasValue)
                    {
                        Model.CalcLength = 0;
                    }

                    updateCallback();
                }
                
                token.Dispose();
            }
        }
    }
}
