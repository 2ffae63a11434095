/*
 * Drives the properties view for folders by wrapping the selected cloud items into a
 * FolderPropertiesModel, loading and saving the first folder's metadata, and adding up the size of
 * the selection. Heavy work runs on the thread pool. Model updates made during size calculation,
 * and progress dialog updates, are marshalled with SynchronizationContext.Send onto the context
 * captured when each method starts, so those methods are meant to be called from the UI thread.
 * SaveMetadataAsync diffs against Metadata, so it relies on that list already being loaded, as
 * LoadMetadataAsync does.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    class FolderPropertiesController
    {
        public FolderPropertiesModel Model { get; private set; } 

        public FolderPropertiesController(ICloudItem[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // The read-only flag and the parent come from the first item only, so the array must
            // not be empty. Folder items are unwrapped to their Folder, and every other item is
            // cast to FileItem, which throws for any other kind.
            this.Model = new FolderPropertiesModel(items[0].StorageAccount.IsReadOnly); 
            this.Model.SetItems(
                items[0].GetParent(),
                items.Select(x => (object)
                    (x is FolderItem ? ((FolderItem)x).Folder : ((FileItem)x).File)
                ).ToArray());
        }

        public async Task LoadMetadataAsync(Folder folder)
        {
            var metadata = await Task.Run(async () => await folder.GetMetadataAsync());
            this.Model.Metadata = metadata.ToList(); 
        }

        /// <summary>
        /// The first callback lets the view show its calculating state. Files add their stored
        /// length, with a missing length counting as zero, and folders add the lengths of every
        /// file in their hierarchy. For example, a 100-byte file followed by a folder holding 20-
        /// and 30-byte files brings CalcLength to 100 and then 150.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;
            var items = this.Model.Items; 

            try
            {
                await Task.Run(async () =>
                {
                    foreach (var item in items)
                    {
                        long length = 0;
                        if (item is Infrastructure.File)
                        {
                            var file = ((Infrastructure.File)item);
                            length = file.Properties.Length.GetValueOrDefault(); 
                        }
                        else if (item is Infrastructure.Folder)
                        {
                            var files = (await ((Infrastructure.Folder)item).ListFilesHierarchyAsync()).OfType<Infrastructure.File>();
                            foreach (var file in files)
                            {
                                length += file.Properties.Length.GetValueOrDefault(); 
                            }
                        }

                        // Only nonzero sizes are posted. Send blocks the worker until the UI-side
                        // update runs, and that update is also where cancelCallback is polled,
                        // cancelling the token so the check below stops the loop.
                        if (length > 0)
                        {
                            context.Send((_) =>
                            {
                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }

                                if (cancelCallback() || this.Model == null)
                                {
                                    token.Cancel();
                                    return;
                                }

                                // Null means "calculating" to the view, and null plus a length
                                // stays null. So the first contribution starts from zero instead.
                                if (!this.Model.CalcLength.HasValue)
                                {
                                    this.Model.CalcLength = 0; 
                                }

                                this.Model.CalcLength = this.Model.CalcLength + length; 
                            }, null);
                        }

                        token.Token.ThrowIfCancellationRequested(); 
                    }
                }, token.Token);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Exceptions from listing folders, and the cancellation exception, are swallowed
                // above. When not cancelled, the model gets at least zero and the view is
                // refreshed with the final total, even after a failure.
                if (!token.IsCancellationRequested)
                {
                    if (!this.Model.CalcLength.HasValue)
                    {
                        this.Model.CalcLength = 0; 
                    }
                    updateCallback();
                }

                token.Dispose();
            }
        }

        /// <summary>
        /// Returns whether the token was cancelled. Errors from the background work are not caught,
        /// so they reach the caller after the token is disposed.
        /// </summary>
        public async Task<bool> SaveMetadataAsync(OperationsProgressDialog dialog, ICloudItem parent, List<Property> metadata)
        {
            var canceled = false;
            var context = SynchronizationContext.Current;
            var token = new CancellationTokenSource(); 

            try
            {
                await Task.Run(async () =>
                {
                    var folder = (Folder)this.Model.Items[0];

                    context.Send((_) =>
                    {
                        dialog.TotalCount = 1ul;
                        dialog.Mode = Common.Interop.OperationMode.Run;
                        dialog.ItemPath = string.Format("{0}:{1}", parent.Name,
                            new StorageManager().GetRelativePath(new FolderItem(folder), parent));
                    }, null);

                    var added = new List<Property>();
                    var edited = new List<Property>();
                    var deleted = new List<Property>();

                    // Old entries still present count as edited, missing ones as deleted, and new
                    // entries go to the added list.
                    var old = this.Model.Metadata; 
                    foreach (var item in old)
                    {
                        // Matching uses List.Contains, so it depends on how Property defines
                        // equality.
                        if (metadata.Contains(item))
                        {
                            edited.Add(item); 
                        }
                        else
                        {
                            deleted.Add(item); 
                        }
                    }

                    foreach (var item in metadata)
                    {
                        if (!old.Contains(item))
                        {
                            added.Add(item); 
                        }
                    }

                    await folder.SetMetadataAsync(added, edited, deleted);
                    // The model takes the new list only after the save completes, so a failed save
                    // leaves the old list as the base for the next diff.
                    this.Model.Metadata = metadata;

                }, token.Token);
            }
            finally
            {
                if (token.IsCancellationRequested)
                {
                    canceled = true; 
                }

                token.Dispose();
            }

            return canceled;
        }
    }
}
