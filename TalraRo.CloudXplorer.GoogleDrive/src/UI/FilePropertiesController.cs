/*
 * Backs a file-properties view: it builds a model from the selected file items, loads metadata,
 * sums file sizes and saves edited metadata. Work runs on the thread pool, and model and dialog
 * updates are marshalled back through the SynchronizationContext captured at the call. The methods
 * therefore expect to be called on a thread that has one, such as the UI thread. Model is the
 * shared state: Metadata is replaced by both the load and the save, and CalcLength accumulates
 * across CalcLength calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using System.Diagnostics.CodeAnalysis;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "No unmanaged resources directly owned by this class")]
    internal class FilePropertiesController
    {
        public FilePropertiesModel Model { get; private set; }

        public FilePropertiesController(ICloudItem[] items)
        {
            // Items must be non-empty and all FileItem; Cast throws InvalidCastException
            // otherwise. The read-only flag and parent come from the first item.
            if (items == null) { throw new ArgumentNullException("items"); }
            Model = new FilePropertiesModel(items[0].StorageAccount.IsReadOnly);
            Model.SetItems(items[0].GetParent(), items.Cast<FileItem>().Select(x => x.File).ToArray());
        }

        public async Task LoadMetadataAsync(File file)
        {
            var properties = await Task.Run(async () => await file.GetMetadataAsync());
            // Runs after the await on the caller's context, so the model is updated on the calling
            // thread.
            Model.Metadata = properties.ToList();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "No need to report error for these purposes")]
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            // The first callback comes before any work, so the view can show an in-progress state.
            updateCallback();
            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;

            var items = Model.Items;
            try
            {
                await Task.Run(() =>
                {
                    // Files without a length count as zero, e.g. lengths 10, null and 5 sum to 15.
                    var length = items.Sum(x => x.Properties.Length.GetValueOrDefault());
                    // Send blocks the worker until the delegate has run on the captured context,
                    // so the cancellation check below sees its outcome.
                    context.Send(_ =>
                    {
                        if (!token.IsCancellationRequested)
                        {
                            // A cancel request cancels the token, and ThrowIfCancellationRequested
                            // then raises OperationCanceledException, which the empty catch
                            // absorbs.
                            if (cancelCallback() || Model == null) { token.Cancel(); }
                            else
                            {
                                // Adds to any earlier total, e.g. an existing 100 plus 15 gives
                                // 115; a null total becomes 15.
                                Model.CalcLength = Model.CalcLength.HasValue
                                    ? Model.CalcLength.Value + length
                                    : length;
                            }
                        }
                    }, null);
                    // ReSharper disable AccessToDisposedClosure
                    token.Token.ThrowIfCancellationRequested();
                    // ReSharper restore AccessToDisposedClosure
                }, token.Token);
            }
            catch (Exception) { }
            finally
            {
                // Unless cancelled, a failed sum still leaves CalcLength at least 0 and triggers a
                // final update.
                if (!token.IsCancellationRequested)
                {
                    if (!Model.CalcLength.HasValue) { Model.CalcLength = 0; }
                    updateCallback();
                }
                token.Dispose();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "All exceptions with be presented to the user in the UI")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public async Task<bool> SaveMetadataAsync(OperationsProgressDialog dialog,
            ICloudItem parent, List<Property> metadata)
        {
            var canceled = false;
            var context = SynchronizationContext.Current;
            var token = new CancellationTokenSource();
            try
            {
                await Task.Run(async () =>
                {
                    // Only the first selected file's metadata is written.
                    var item = Model.Items[0];

                    // Dialog properties are set through Send so they change on the UI thread.
                    context.Send(_ =>
                    {
                        dialog.TotalCount = 1;
                        dialog.Mode = OperationMode.Run;
                        dialog.ItemPath = string.Format("{0}:{1}", parent.Name,
                            new StorageManager().GetRelativePath(new FileItem(item), parent));
                    }, null);

                    // Builds a diff using List.Contains, so Property equality decides matches,
                    // e.g. existing {A,B} and new {B,C} give edit {B}, remove {A}, add {C}.
                    var remove = new List<Property>();
                    var add = new List<Property>();
                    var edit = new List<Property>();
                    var existing = Model.Metadata;
                    foreach (var property in existing)
                    {
                        if (metadata.Contains(property)) { edit.Add(property); }
                        else { remove.Add(property); }
                    }
                    foreach (var property in metadata)
                    {
                        if (!existing.Contains(property)) { add.Add(property); }
                    }
                    await item.SetMetadataAsync(add, edit, remove);
                    // Replaced only after SetMetadataAsync succeeds; an exception skips it and
                    // propagates to the caller.
                    Model.Metadata = metadata;
                }, token.Token);
            }
            finally
            {
                // Returns true only if the token was cancelled.
                if (token.IsCancellationRequested) { canceled = true; }
                token.Dispose();
            }
            return canceled;
        }
    }
}
