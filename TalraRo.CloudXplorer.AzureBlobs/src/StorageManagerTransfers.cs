using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using Ionic.Zip;
using TalraRo.CloudXplorer.WindowsAzure;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    /// <summary>
    /// The transfer steps the copy, move, rename, delete, download and upload jobs of
    /// StorageManager run through.
    /// </summary>
    public partial class StorageManager
    {
        private long _totalBytes;
        private long _bytesCompleted;
        private long _filesCompleted;

        #region Copy, move, rename

        /// <summary>
        /// Builds one transfer entry a selected item (keyed by its name); a single entry is
        /// transferred at once (and marked completed), several are left to the caller. For a
        /// rename the item is the root (rootName is its own name), so its content lands directly
        /// in target.
        /// </summary>
        private async Task<KeyValuePair<string, Dictionary<string, CloudTransferBLOB>>> CopyMoveAsync(CloudTransferBLOB parent, ICloudItem[] items, ICloudItem target, string rootName, SynchronizationContext context, HandleRef handleRef, CancellationToken token, StorageOperationType operationType, bool crossAccount)
        {
            var entries = new Dictionary<string, CloudTransferBLOB>();
            foreach (var item in items)
            {
                token.ThrowIfCancellationRequested();
                var isRoot = items.Length == 1 && string.Equals(item.Name, rootName, StringComparison.Ordinal) && item is FolderItem && target is FolderItem;
                var entry = new CloudTransferBLOB { Source = item, Target = target, Operation = operationType, IntoTarget = isRoot };
                entry.root = parent ?? entry;
                entries[item.Name ?? string.Empty] = entry;
            }

            if (entries.Count == 1)
            {
                await CopyMoveAsync(context, handleRef, token, entries.Values.First(), items[0].StorageAccount, crossAccount);
            }

            return new KeyValuePair<string, Dictionary<string, CloudTransferBLOB>>(rootName, entries);
        }

        /// <summary>
        /// Copies one entry on the service (a folder or container blob by blob), reporting
        /// progress on the dialog through the UI context.
        /// </summary>
        private async Task CopyMoveAsync(SynchronizationContext context, HandleRef handleRef, CancellationToken token, CloudTransferBLOB entry, IStorageAccount sourceAccount, bool crossAccount)
        {
            var pairs = new List<KeyValuePair<Blob, string>>();
            var source = entry.Source;
            if (source is BlobItem)
            {
                pairs.Add(new KeyValuePair<Blob, string>(((BlobItem)source).Blob, ((BlobItem)source).Blob.Name));
            }
            else if (source is FolderItem || source is ContainerItem)
            {
                var blobs = source is FolderItem
                    ? await ((FolderItem)source).Folder.ListBlobsHierarchyAsync(ListInclude.None)
                    : await ((ContainerItem)source).Container.ListBlobsHierarchyAsync(ListInclude.None);
                var prefix = source is FolderItem ? ((FolderItem)source).Folder.Prefix : string.Empty;
                var baseName = entry.IntoTarget ? string.Empty : source.Name + "/";
                pairs.AddRange(blobs.OfType<Blob>().Select(x => new KeyValuePair<Blob, string>(x, baseName + x.Path.Substring(prefix.Length))));
                if (pairs.Count == 0 && !entry.IntoTarget && source is FolderItem)
                {
                    await BlobHelper.GetTargetFolder(entry.Target, source.Name).CreateAsync();
                }
            }
            else if (source.StorageAccount.Type != entry.Target.StorageAccount.Type)
            {
                // Another account type's item, or each item its own storage manager discovers under
                // its folder: folders and placeholders create the target folder, files are copied
                // from their signed address, valid for 14 days; a move deletes each source through
                // its own storage manager once its copy completed.
                var manager = IoC.Resolve<IStorageManager>(source.StorageAccount.Type);
                var baseName = entry.IntoTarget ? string.Empty : source.Name + "/";
                var sourceItems = source is ICloudFolderItem ? await manager.DiscoverAsync(handleRef, new[] { source }, ListBehavior.None, token, null) : new List<ICloudItem> { source };
                foreach (var item in sourceItems)
                {
                    token.ThrowIfCancellationRequested();
                    var blobItem = item as ICloudBlobItem;
                    var relativeName = item == source ? source.Name : baseName + (blobItem != null ? manager.GetRelativePath(blobItem, source) : manager.GetRelativePath((ICloudFolderItem)item, source) + "/");
                    if (blobItem == null || blobItem.IsPlaceholder)
                    {
                        var targetFolder = BlobHelper.GetTargetFolder(entry.Target, Path.GetDirectoryName(relativeName));
                        await targetFolder.CreateAsync();
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(targetFolder));
                    }
                    else
                    {
                        var targetBlob = BlobHelper.GetTargetBlob(entry.Target, relativeName, BlobType.BlockBlob);
                        await targetBlob.CopyFromAsync(manager.GetSignature(item, DateTime.UtcNow.AddDays(14), null));
                        await WaitForCopyAsync(targetBlob, token);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BlobItem(targetBlob));
                    }

                    if (entry.Operation == StorageOperationType.Move)
                    {
                        await manager.SilentDeleteAsync(new[] { item }, true);
                    }
                }

                // The folder itself shows at the target, and after a move no longer at the source.
                if (source is ICloudFolderItem)
                {
                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(BlobHelper.GetTargetFolder(entry.Target, source.Name)));
                    if (entry.Operation == StorageOperationType.Move)
                    {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, source);
                    }
                }
            }

            foreach (var pair in pairs)
            {
                token.ThrowIfCancellationRequested();
                var targetBlob = BlobHelper.GetTargetBlob(entry.Target, pair.Value, pair.Key.Properties.BlobType);
                await targetBlob.CopyFromAsync(pair.Key);
                await WaitForCopyAsync(targetBlob, token);

                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BlobItem(targetBlob));
            }

            entry.Completed = true;
        }

        /// <summary>
        /// The service may finish a copy later; the blob's copy state is polled until it does.
        /// </summary>
        private static async Task WaitForCopyAsync(Blob blob, CancellationToken token)
        {
            await blob.GetPropertiesAsync();
            while (blob.Properties.CopyStatus == Microsoft.WindowsAzure.Storage.Blob.CopyStatus.Pending)
            {
                await Task.Delay(500, token);
                await blob.GetPropertiesAsync();
            }

            if (blob.Properties.CopyStatus == Microsoft.WindowsAzure.Storage.Blob.CopyStatus.Failed || blob.Properties.CopyStatus == Microsoft.WindowsAzure.Storage.Blob.CopyStatus.Aborted)
            {
                throw new IOException(blob.Properties.CopyStatusDescription ?? blob.Name);
            }
        }

        #endregion

        #region Delete

        private Task DeleteAsync(HandleRef handleRef, ICloudItem[] items, bool includeHidden, CancellationToken token)
        {
            return DeleteAsync(null, handleRef, items, false, includeHidden, token);
        }

        /// <summary>
        /// Deletes blobs, every blob under a folder (placeholders included) and containers.
        /// </summary>
        private async Task DeleteAsync(SynchronizationContext context, HandleRef handleRef, ICloudItem[] items, bool allowUndo, bool includeHidden, CancellationToken token)
        {
            foreach (var item in items)
            {
                token.ThrowIfCancellationRequested();
                if (item is ContainerItem)
                {
                    await ((ContainerItem)item).Container.DeleteAsync();
                }
                else if (item is FolderItem)
                {
                    var blobs = (await ((FolderItem)item).Folder.ListBlobsHierarchyAsync(ListInclude.None)).OfType<Blob>().ToArray();
                    await ParallelHelper.ForEachAsync(blobs, TaskHelper.DeleteDop, blob => blob.DeleteAsync(), token);
                }
                else if (item is BlobItem)
                {
                    await ((BlobItem)item).Blob.DeleteAsync();
                }
                else
                {
                    continue;
                }

                NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
            }
        }

        #endregion

        #region Download

        /// <summary>
        /// Files downloaded so far; a cancel on the dialog cancels the job.
        /// </summary>
        private long ItemsSoFar(ICloudItem[] items, OperationsProgressDialog dialog, CancellationTokenSource token)
        {
            if (dialog.IsCancelled)
            {
                token.Cancel();
            }

            return Interlocked.Read(ref _filesCompleted);
        }

        /// <summary>
        /// Downloads a blob or mounted file into the target folder, or a container or folder with
        /// everything below it.
        /// </summary>
        private async Task _DownloadAsync(ICloudItem item, string target, bool showItem, DownloadBehavior behavior, Action<bool> retry, Func<long, long> completed, Func<long, bool> progress, Action<Blob> started)
        {
            var files = new List<KeyValuePair<ICloudItem, string>>();
            if (item is ContainerItem || item is FolderItem)
            {
                var blobs = item is FolderItem
                    ? await ((FolderItem)item).Folder.ListBlobsHierarchyAsync(ListInclude.None)
                    : await ((ContainerItem)item).Container.ListBlobsHierarchyAsync(ListInclude.None);
                var prefix = item is FolderItem ? ((FolderItem)item).Folder.Prefix : string.Empty;
                var root = Path.Combine(target, item.Name);
                Directory.CreateDirectory(root);
                foreach (var blob in blobs.OfType<Blob>())
                {
                    var relative = BlobHelper.BlobNameToFileName(blob.Path.Substring(prefix.Length));
                    if (blob.IsPlaceholder)
                    {
                        Directory.CreateDirectory(Path.Combine(root, Path.GetDirectoryName(relative) ?? string.Empty));
                        continue;
                    }

                    files.Add(new KeyValuePair<ICloudItem, string>(new BlobItem(blob), Path.Combine(root, relative)));
                }
            }
            else if (item is IMountItem && !(item is IMountPoint) && item is ICloudFolderItem)
            {
                var mountItem = (IMountItem)item;
                var root = Path.Combine(target, item.Name);
                Directory.CreateDirectory(root);
                foreach (var child in await mountItem.MountPoint.ListAsync(mountItem.MountInfo.Prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, CancellationToken.None))
                {
                    var relative = ((IMountItem)child).MountInfo.Prefix.Substring(mountItem.MountInfo.Prefix.Length);
                    files.Add(new KeyValuePair<ICloudItem, string>(child, Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar))));
                }
            }
            else
            {
                files.Add(new KeyValuePair<ICloudItem, string>(item, Path.Combine(target, BlobHelper.BlobNameToFileName(item.Name))));
            }

            foreach (var file in files)
            {
                var blobItem = file.Key as BlobItem;
                if (blobItem != null && started != null)
                {
                    started(blobItem.Blob);
                }

                Directory.CreateDirectory(Path.GetDirectoryName(file.Value));
                retry?.Invoke(false);
                try
                {
                    using (var stream = new FileStream(file.Value, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        if (blobItem != null)
                        {
                            await blobItem.Blob.GetAsync(stream, blobItem.Blob.Properties.Snapshot, progress);
                        }
                        else
                        {
                            await DownloadBlobAsync((ICloudBlobItem)file.Key, stream, null);
                        }
                    }

                    if (behavior.HasFlag(DownloadBehavior.SetTimestamp) && file.Key.LastModifiedUtc.HasValue)
                    {
                        FileHelper.SetFileTimes(file.Value, file.Key.LastModifiedUtc);
                    }
                }
                catch (Exception) when (behavior.HasFlag(DownloadBehavior.IgnoreErrors))
                {
                    // the failed item stays as an empty file
                }

                completed?.Invoke(file.Key.Size.GetValueOrDefault());
                Interlocked.Increment(ref _filesCompleted);
            }
        }

        #endregion

        #region Upload

        /// <summary>
        /// Each path with the count and bytes of its files (a folder with everything below it).
        /// </summary>
        private static IEnumerable<Tuple<long, long>> _CountDirectoryItemsAndSize(string[] items)
        {
            foreach (var item in items)
            {
                if (Directory.Exists(item))
                {
                    var files = new DirectoryInfo(item).GetFiles("*", SearchOption.AllDirectories);
                    yield return Tuple.Create((long)files.Length, files.Sum(x => x.Length));
                }
                else if (File.Exists(item))
                {
                    yield return Tuple.Create(1L, new FileInfo(item).Length);
                }
            }
        }

        /// <summary>
        /// Switches the dialog to running with the totals; returns the byte total.
        /// </summary>
        private long InitUploadBehavior(SynchronizationContext context, bool showTimeRemaining, string[] items, OperationsProgressDialog dialog, long totalBytes, CancellationTokenSource token)
        {
            Interlocked.Exchange(ref _bytesCompleted, 0);
            dialog.Mode = OperationMode.Run;
            dialog.ShowsTimeRemaining = showTimeRemaining;
            dialog.TotalCount = (ulong)items.Length;
            dialog.TotalSize = (ulong)totalBytes;
            dialog.TotalValue = 100;
            dialog.Value = 0;
            return totalBytes;
        }

        /// <summary>
        /// Uploads one local file as a block blob (or page blob) under the target, asking once
        /// whether an existing blob is replaced unless everything is to be overwritten.
        /// </summary>
        private Task _UploadFileAsync(string displayName, bool pageBlob, bool recycle, ref bool overwriteAll, ref bool skipAll, SynchronizationContext context, OperationsProgressDialog dialog, CancellationTokenSource token,
            ICloudItem target, FileInfo fileInfo, string fileNameRelative, ref bool skip, ref bool snapshotOverwrite, long totalBytes, long itemsSoFar, ParallelState parallel, int idx, int count, string[] items,
            Func<long, FileInfo, bool> progress, Action<Blob, FileInfo> completed)
        {
            bool overwrite = overwriteAll;
            bool skipping = skipAll || skip;
            if (skipping)
            {
                return Task.FromResult(0);
            }

            return Task.Run(async () =>
            {
                var blob = FileHelper.FileNameToBlob(target, fileNameRelative, pageBlob ? BlobType.PageBlob : BlobType.BlockBlob);
                if (!overwrite && await blob.ExistsAsync())
                {
                    var answer = DialogResult.Yes;
                    context.Send(_ => answer = TaskDialogMessageBox.Show(dialog.Handle, string.Format(Resources.BlobAlreadyExistsText, blob.Name), Resources.BlobAlreadyExistsCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question), null);
                    if (answer != DialogResult.Yes)
                    {
                        return;
                    }
                }

                context.Send(_ => dialog.ItemPath = displayName, null);

                // The folder's default attributes and the name's content type and cache control presets.
                ApplyDefaultAttributes(blob);

                if (pageBlob && Vhd.VhdFile.Open(fileInfo.FullName) != null)
                {
                    // A VHD becomes a fixed disk: its data, then the fixed-disk footer.
                    await ((PageBlob)blob).PutVhdAsync(fileInfo.FullName, false, c => progress(c, fileInfo));
                }
                else
                {
                    await blob.PutAsync(fileInfo.FullName, fileInfo.Length, false, c => progress(c, fileInfo));
                }

                completed(blob, fileInfo);
                if (recycle)
                {
                    FileHelper.Delete(fileInfo.FullName);
                }
            }, token.Token);
        }

        /// <summary>
        /// Progress of a folder compression: the dialog it reports to.
        /// </summary>
        private sealed class Progress
        {
            public OperationsProgressDialog Directory { get; set; }

            public CancellationTokenSource Token { get; set; }
        }

        private static Progress _CreateProgress(OperationsProgressDialog dialog, object arg1, object arg2, object arg3, object arg4, CancellationTokenSource token, int count, long size)
        {
            return new Progress { Directory = dialog, Token = token };
        }

        /// <summary>
        /// Zips a local folder into tempFile, then runs ready (which makes the target folders).
        /// </summary>
        private static void _BuildFolderStructureAndCompress(string folder, string tempFile, Progress progress, Action ready)
        {
            using (var zip = new ZipFile())
            {
                zip.AddDirectory(folder);
                zip.SaveProgress += (s, e) =>
                {
                    if (progress.Token != null && progress.Token.IsCancellationRequested)
                    {
                        e.Cancel = true;
                    }
                };
                zip.Save(tempFile);
            }

            ready();
        }

        /// <summary>
        /// Ends the job: an asynchronous upload has nothing to wait for; else the waiting caller
        /// is released. Returns whether the job is to be cancelled.
        /// </summary>
        private bool _CompleteBehavior(OperationsProgressDialog dialog, object state, UploadBehavior behavior, ManualResetEvent @event)
        {
            if (@event != null)
            {
                @event.Set();
            }

            return dialog.IsCancelled;
        }

        #endregion
    }

    /// <summary>
    /// One entry of a copy, move or rename: its source item, where it goes, and whether it is done.
    /// </summary>
    internal class CloudTransferBLOB
    {
        public ICloudItem Source { get; set; }

        public ICloudItem Target { get; set; }

        public StorageManager.StorageOperationType Operation { get; set; }

        /// <summary>
        /// The source's content goes directly into Target (a rename), not under its own name.
        /// </summary>
        public bool IntoTarget { get; set; }

        public bool Completed { get; set; }

        public CloudTransferBLOB root;
    }

    /// <summary>
    /// Blob items as the progress dialog shows them.
    /// </summary>
    internal static class AzureCloudBlob
    {
        public static ICloudItem CreateShellItem(Blob blob)
        {
            return new BlobItem(blob);
        }
    }
}
