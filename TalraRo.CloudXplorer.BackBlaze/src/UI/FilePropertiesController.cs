/*
 * Backs the file properties view. It wraps the selected file items in a FilePropertiesModel and
 * runs the slow work off the UI thread: listing, downloading and deleting archived versions, and
 * summing sizes. Results are written back into the model on the caller's SynchronizationContext,
 * so the methods are meant to be started from the UI thread. Versions are addressed by their index
 * in Model.Versions, as filled by LoadVersionsAsync.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
    internal class FilePropertiesController
    {
        #region Properties

        public FilePropertiesModel Model { get; private set; }

        #endregion
        #region Methods

        public FilePropertiesController(ICloudItem[] items)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            // The read-only flag and the parent come from the first item only. Every item must be
            // a FileItem, or the Cast throws InvalidCastException when ToArray runs.
            Model = new FilePropertiesModel(items[0].StorageAccount.IsReadOnly);
            Model.SetItems(
                items[0].GetParent(), 
                items.Cast<FileItem>().Select(x => x.File).ToArray());
        }

        public Task DownloadVersionsAsync(HandleRef owner, int[] indices, string targetPath)
        {
            var item = Model.Items[0];

            // Each index picks an entry of Model.Versions. That entry is rewrapped as a FileItem
            // so the BackBlaze storage manager can download it like an ordinary file.
            var items = indices.Select(x => Model.Versions[x]).Select(x => new FileItem(x)).ToArray();

            var sm = IoC.Resolve<IStorageManager>(StorageAccountType.BackBlaze);

            return sm.DownloadAsync(owner, items, targetPath, DownloadBehavior.None, null);
        }

        public Task DeleteVersionsAsync(int[] indices)
        {
            // The SynchronizationContext doesn't flow to a new Task.Run,
            // so we need to save it here, in order to avoid cross-threading
            // problems later on.
            var context = SynchronizationContext.Current;

            var item = Model.Items[0];

            // Highest index first, so that removing an entry doesn't shift the ones still to come.
            var versions = indices.OrderByDescending(x => x).Select(x => new Tuple<int, B2File>(x, Model.Versions[x])).ToArray();

            return Task.Run(async () =>
                {
                    // We already have a Task object, and can therefore apply a simple for loop to execute them.
                    foreach (var version in versions)
                    {
                        // A failed delete is swallowed for that version only. The loop goes on to
                        // the next one, and the failed entry stays in Model.Versions.
                        try
                        {
                            await version.Item2.DeleteAsync();

                            var idx = version.Item1;

                            context.Send(delegate
                            {
                                // The range check skips any index that is out of range in the list
                                // as it stands when this removal runs.
                                if (idx >= 0 && idx < Model.Versions.Count)
                                    Model.Versions.RemoveAt(idx);

                            }, null);
                        }
                        catch (Exception)
                        {
                        }
                    }
                });
        }

        public async Task LoadVersionsAsync(B2File item)
        {
            var fileVersions = await Task.Run(async () =>
                {
                    var value = await item.ListVersionsAsync();

                    // Only archived versions are kept, newest LastModified first, so index 0 of
                    // Model.Versions is the most recently modified archived version.
                    return value.Where(x => x.Properties.IsArchived)
                                .OrderByDescending(x => x.Properties.LastModified)
                                .ToList();
                });

            Model.SetVersions(fileVersions);
        }

        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            // The first call lets the UI show the model's state before any total exists.
            updateCallback();

            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;
            var items = Model.Items;

            try
            {
                await Task.Run(() =>
                    {
                        // Files without a known length count as zero, so lengths 100 and null sum
                        // to 100.
                        var length = items.Sum(x => x.Properties.Length ?? 0);

                        context.Send(delegate
                            {
                                if (!token.IsCancellationRequested)
                                {
                                    // This runs on the UI context, so checking the form through
                                    // cancelCallback cannot race with it closing. A closed form
                                    // cancels the token, and nothing is written.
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

                        // After cancellation this throws OperationCanceledException, which the
                        // empty catch below absorbs.
                        token.Token.ThrowIfCancellationRequested();
                    }, token.Token);
            }
            catch (Exception)
            {
                // Not much of an error here, so we're just swallowing it.
            }
            finally
            {
                // When the token was not cancelled, CalcLength is forced to a value even after an
                // error, so the final updateCallback sees a number (0 if summing failed).
                if (!token.IsCancellationRequested)
                {
                    // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                    if (!Model.CalcLength.HasValue)
                        Model.CalcLength = 0;

                    updateCallback();
                }

                token.Dispose();
            }
        }

        #endregion
    }
}
