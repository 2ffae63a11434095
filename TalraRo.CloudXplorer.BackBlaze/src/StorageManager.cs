using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.BackBlaze.Helpers;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.BackBlaze.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using Resources = TalraRo.CloudXplorer.BackBlaze.Properties.Resources;

namespace TalraRo.CloudXplorer.BackBlaze
{
    /// <summary>
    /// The B2 storage API of the program: buckets hold files whose names, split at '/', make the
    /// folders. B2 keeps every upload of a name as a version; deleting a file deletes them all.
    /// </summary>
    [Export(typeof(IStorageManager))]
    [ExportMetadata("AccountType", StorageAccountType.BackBlaze)]
    public class StorageManager : IStorageManager
    {
        #region Abilities

        public bool CanCopy(ICloudItem item)
        {
            return false;
        }

        public bool CanMove(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            return item is FileItem || item is FolderItem;
        }

        public bool CanDelete(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
                return false;

            return item is BucketItem || item is FolderItem || item is FileItem;
        }

        public bool CanRename(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
                return false;

            // B2 cannot rename a bucket; files and folders are copied under the new name.
            return item is FileItem || item is FolderItem || item is AccountItem;
        }

        public bool CanShowProperties(ICloudItem item)
        {
            return item is FileItem || item is BucketItem;
        }

        public bool CanCreateNewFolder(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            return item is BucketItem || item is FolderItem;
        }

        public bool CanCreateNewContainer(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            return item is AccountItem;
        }

        public bool SupportsCopy(ICloudItem item)
        {
            return item is FileItem || item is FolderItem;
        }

        public bool SupportsCut(ICloudItem item)
        {
            return CanMove(item);
        }

        public bool SupportsPaste(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            return item is BucketItem || item is FolderItem;
        }

        public bool SupportsContainers()
        {
            return true;
        }

        public bool SupportsSignatures()
        {
            return false;
        }

        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            return null;
        }

        #endregion

        #region Names and paths

        private static B2Bucket GetBucket(ICloudItem item)
        {
            if (item is BucketItem) return ((BucketItem)item).Bucket;
            if (item is FolderItem) return ((FolderItem)item).Folder.Bucket;
            if (item is FileItem) return ((FileItem)item).File.Bucket;
            return null;
        }

        /// <summary>The name prefix below a bucket or folder item ("" for a bucket).</summary>
        private static string GetPrefix(ICloudItem item)
        {
            return item is FolderItem ? ((FolderItem)item).Folder.Prefix : string.Empty;
        }

        public string GetUri(ICloudItem item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (item is AccountItem) return item.StorageAccount.AccountInfo.BaseUri.ToString();
            if (item is BucketItem) return ((BucketItem)item).Bucket.Uri;
            if (item is FolderItem) return ((FolderItem)item).Folder.Uri;
            return ((FileItem)item).File.Uri;
        }

        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            return item.GetRelativePath(parent ?? item.GetParent());
        }

        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            return item is FolderItem ? ((FolderItem)item).GetRelativePath(parent ?? item.GetParent()) : null;
        }

        public string GetPath(ICloudItem item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (item.StorageAccount.Type != StorageAccountType.BackBlaze)
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item);
            if (item is AccountItem) return string.Empty;
            if (item is BucketItem) return item.Name;
            if (item is FolderItem) return GetBucket(item).Name + "/" + ((FolderItem)item).Prefix.TrimEnd('/');
            return GetBucket(item).Name + "/" + ((FileItem)item).File.Path;
        }

        public string GetAbsolutePath(ICloudItem item)
        {
            return GetPath(item);
        }

        public string GetFullName(ICloudItem item)
        {
            return item.StorageAccount.AccountInfo + ":" + GetPath(item);
        }

        public IStorageAccount ParseUri(string value, out string path)
        {
            path = null;
            return null;
        }

        public ICloudItem GetContainer(ICloudItem item)
        {
            var bucket = GetBucket(item);
            return bucket == null ? null : new BucketItem(bucket);
        }

        /// <summary>
        /// A bucket by name below an account (null when there is none); below a bucket or folder,
        /// a name ending in '/' is a folder path ("a/b/") and any other a file path.
        /// </summary>
        public ICloudItem GetChild(ICloudItem parent, string name)
        {
            if (parent == null || string.IsNullOrEmpty(name)) return null;
            if (parent is AccountItem)
            {
                var bucket = Task.Run(() => new BackBlazeStorage(parent.StorageAccount).GetBucketAsync(name)).GetAwaiter().GetResult();
                return bucket == null ? null : new BucketItem(bucket);
            }
            if (name.EndsWith("/"))
            {
                return new FolderItem(FileHelper.GetTargetFolder(parent, name));
            }
            return new FileItem(FileHelper.GetTargetObject(parent, name));
        }

        #endregion

        #region Listing

        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior, CancellationToken token)
        {
            if (item == null) throw new ArgumentNullException("item");

            if (item is AccountItem)
            {
                return (await new BackBlazeStorage(item.StorageAccount).ListBucketsAsync()).Select(x => (ICloudItem)new BucketItem(x)).ToList();
            }

            var bucket = GetBucket(item);
            string prefix = GetPrefix(item);
            var files = await new BackBlazeStorage(bucket.Account).ListFilesAsync(bucket, prefix, behavior.HasFlag(ListBehavior.IncludeVersions), token);

            // Neither flag means both.
            bool withFolders = behavior.HasFlag(ListBehavior.Folders) || !behavior.HasFlag(ListBehavior.Files);
            bool withFiles = behavior.HasFlag(ListBehavior.Files) || !behavior.HasFlag(ListBehavior.Folders);
            bool flatten = behavior.HasFlag(ListBehavior.FlattenHierarchy);

            var folders = new List<ICloudItem>();
            var seen = new HashSet<string>();
            var result = new List<ICloudItem>();
            foreach (var file in files)
            {
                string relative = file.Path.Substring(prefix.Length);
                int slash = relative.IndexOf('/');
                // Each folder between the listed item and the file, or only the first one.
                while (slash >= 0)
                {
                    string folderPrefix = prefix + relative.Substring(0, slash + 1);
                    if (seen.Add(folderPrefix) && withFolders)
                        folders.Add(new FolderItem(bucket.GetFolder(folderPrefix)));
                    slash = flatten ? relative.IndexOf('/', slash + 1) : -1;
                }
                if (withFiles && (flatten || relative.IndexOf('/') < 0)
                    && !(file.IsPlaceholder && behavior.HasFlag(ListBehavior.SkipPlaceholders)))
                {
                    result.Add(new FileItem(file));
                }
            }
            return folders.Concat(result).ToList();
        }

        /// <summary>
        /// The files of the items, with those below buckets and folders; callback gets the running
        /// count and size.
        /// </summary>
        public async Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior, CancellationToken token, Action<ulong, ulong> callback)
        {
            var result = new List<ICloudItem>();
            ulong size = 0;
            foreach (var item in items)
            {
                token.ThrowIfCancellationRequested();
                var found = item is FileItem
                    ? new ICloudItem[] { item }
                    : await ListAsync(owner, item, ListBehavior.Files | ListBehavior.FlattenHierarchy | (behavior & ListBehavior.SkipPlaceholders), token);
                foreach (var file in found)
                {
                    result.Add(file);
                    size += (ulong)file.Size.GetValueOrDefault();
                    callback?.Invoke((ulong)result.Count, size);
                }
            }
            return result;
        }

        #endregion

        #region Operations

        /// <summary>Runs an action on the progress dialog's thread.</summary>
        private static void Send(OperationsProgressDialog dialog, Action action)
        {
            var form = (Control)dialog.Handle;
            if (form.InvokeRequired) form.Invoke(action);
            else action();
        }

        /// <summary>
        /// Shows a progress dialog while work runs on the pool; cancelling or answering No ends it
        /// quietly, any other failure is shown. Returns false when the work did not finish.
        /// </summary>
        private static async Task<bool> RunAsync(HandleRef owner, OperationAction action, string sourcePath,
            Func<OperationsProgressDialog, SynchronizationContext, CancellationTokenSource, Task> work)
        {
            var context = SynchronizationContext.Current;
            var dialog = new OperationsProgressDialog { Action = action, Mode = OperationMode.Preflight, DisplaysTargetPath = false, SourcePath = sourcePath };
            var token = new CancellationTokenSource();
            dialog.ResetTimer();
            dialog.ShowDialog(owner.Handle == IntPtr.Zero ? null : new Win32Window(owner.Handle));
            try
            {
                await Task.Run(() => work(dialog, context, token), token.Token);
                return true;
            }
            catch (Exception exc)
            {
                if (!token.IsCancellationRequested && !ExceptionHelper.IsCanceled(exc))
                {
                    Log.Exception(exc);
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
            finally
            {
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        private static void Step(OperationsProgressDialog dialog, SynchronizationContext context, CancellationTokenSource token, string path, long size)
        {
            Send(dialog, () =>
            {
                dialog.ItemPath = path;
                dialog.Count++;
                dialog.Size += (ulong)Math.Max(0, size);
                dialog.Value = dialog.TotalSize > 0 ? dialog.Size : dialog.Count;
                if (dialog.IsCancelled) token.Cancel();
            });
            token.Token.ThrowIfCancellationRequested();
        }

        private static void Start(OperationsProgressDialog dialog, SynchronizationContext context, int count, long size)
        {
            Send(dialog, () =>
            {
                dialog.TotalCount = (ulong)count;
                dialog.TotalSize = (ulong)size;
                dialog.TotalValue = size > 0 ? (ulong)size : (ulong)count;
                dialog.Mode = OperationMode.Run;
            });
        }

        /// <summary>Each file below the items, with its name relative to the item's parent.</summary>
        private static async Task<List<Tuple<B2File, string>>> CollectAsync(ICloudItem[] items, bool includePlaceholders, CancellationToken token)
        {
            var result = new List<Tuple<B2File, string>>();
            foreach (var item in items)
            {
                if (item is FileItem)
                {
                    result.Add(Tuple.Create(((FileItem)item).File, item.Name));
                    continue;
                }
                var bucket = GetBucket(item);
                string prefix = GetPrefix(item);
                // A folder keeps its own name; a bucket's files keep theirs.
                string root = item is FolderItem ? item.Name + "/" : string.Empty;
                foreach (var file in await new BackBlazeStorage(bucket.Account).ListFilesAsync(bucket, prefix, false, token))
                {
                    if (includePlaceholders || !file.IsPlaceholder)
                        result.Add(Tuple.Create(file, root + file.Path.Substring(prefix.Length)));
                }
            }
            return result;
        }

        public async Task UploadAsync(HandleRef owner, string[] items, ICloudItem target, UploadBehavior behavior, object state = null)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (target == null) throw new ArgumentNullException("target");

            var bucket = GetBucket(target);
            string prefix = GetPrefix(target);
            var created = items.Select(path => Directory.Exists(path)
                ? (ICloudItem)new FolderItem(bucket.GetFolder(prefix + Path.GetFileName(path) + "/"))
                : new FileItem(FileHelper.GetTargetObject(target, Path.GetFileName(path)))).ToList();
            bool done = await RunAsync(owner, OperationAction.Uploading, GetFullName(target), async (dialog, context, token) =>
            {
                // Local file, remote name; an empty local folder is kept by a placeholder.
                var work = new List<Tuple<string, string>>();
                foreach (var path in items)
                {
                    if (Directory.Exists(path))
                    {
                        var root = new DirectoryInfo(path);
                        foreach (var dir in new[] { root }.Concat(root.EnumerateDirectories("*", SearchOption.AllDirectories)))
                        {
                            string name = prefix + FileHelper.AdjustFileName(Path.Combine(root.Name, FileHelper.GetRelativePath(dir, root.FullName))) + "/";
                            var files = dir.GetFiles();
                            if (files.Length == 0 && dir.GetDirectories().Length == 0)
                                work.Add(Tuple.Create((string)null, name + B2File.PlaceholderName));
                            work.AddRange(files.Select(f => Tuple.Create(f.FullName, name + f.Name)));
                        }
                    }
                    else
                    {
                        work.Add(Tuple.Create(path, prefix + Path.GetFileName(path)));
                    }
                }
                Start(dialog, context, work.Count, work.Where(x => x.Item1 != null).Sum(x => new FileInfo(x.Item1).Length));

                var storage = new BackBlazeStorage(bucket.Account);
                foreach (var entry in work)
                {
                    long length = entry.Item1 == null ? 0 : new FileInfo(entry.Item1).Length;
                    using (Stream stream = entry.Item1 == null ? (Stream)new MemoryStream() : File.OpenRead(entry.Item1))
                    {
                        await storage.UploadAsync(bucket, entry.Item2, stream, null);
                    }
                    if (behavior.HasFlag(UploadBehavior.Move) && entry.Item1 != null)
                        FileHelper.Delete(entry.Item1);
                    Step(dialog, context, token, entry.Item2, length);
                }
            });
            foreach (var item in created)
            {
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, item);
            }
            if (done && behavior.HasFlag(UploadBehavior.Move))
            {
                foreach (var dir in items.Where(Directory.Exists))
                {
                    try { Directory.Delete(dir, true); } catch (Exception e) { Log.Exception(e); }
                }
            }
        }

        public Task UploadBlobAsync(HandleRef owner, string item, ICloudBlobItem targetBlob, UploadBehavior behavior, object state)
        {
            if (string.IsNullOrEmpty(item)) throw new ArgumentNullException("item");
            if (targetBlob == null) throw new ArgumentNullException("targetBlob");

            var file = ((FileItem)targetBlob).File;
            return RunAsync(owner, OperationAction.Uploading, GetFullName(targetBlob), async (dialog, context, token) =>
            {
                long length = new FileInfo(item).Length;
                Start(dialog, context, 1, length);
                using (var stream = File.OpenRead(item))
                {
                    await new BackBlazeStorage(file.Bucket.Account).UploadAsync(file.Bucket, file.Path, stream, null);
                }
                Step(dialog, context, token, file.Path, length);
                NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, targetBlob);
            });
        }

        /// <summary>
        /// Writes the items below the target folder: folders and buckets with their files, file
        /// versions under their own names (an older version replaces a newer one only with
        /// Overwrite).
        /// </summary>
        public Task<bool> DownloadAsync(HandleRef owner, ICloudItem[] items, string target, DownloadBehavior behavior, object state)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (string.IsNullOrEmpty(target)) throw new ArgumentNullException("target");

            return RunAsync(owner, OperationAction.Downloading, GetFullName(items[0].GetParent()), async (dialog, context, token) =>
            {
                var files = await CollectAsync(items, false, token.Token);
                Start(dialog, context, files.Count, files.Sum(x => x.Item1.Properties.Length ?? 0));
                foreach (var entry in files)
                {
                    string path = Path.Combine(target, FileHelper.AdjustLocalFileName(entry.Item2));
                    if (File.Exists(path) && !behavior.HasFlag(DownloadBehavior.Overwrite))
                    {
                        bool replace = false;
                        Send(dialog, () => replace = TaskDialogMessageBox.Show(dialog.Handle, path, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
                        if (!replace)
                        {
                            Step(dialog, context, token, entry.Item2, entry.Item1.Properties.Length ?? 0);
                            continue;
                        }
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    try
                    {
                        using (var stream = File.Create(path))
                        {
                            await entry.Item1.DownloadAsync(stream, 0, -1);
                        }
                        FileHelper.SetFileTimes(path, entry.Item1.Properties.LastModified);
                    }
                    catch (Exception) when (behavior.HasFlag(DownloadBehavior.IgnoreErrors))
                    {
                        FileHelper.Delete(path);
                    }
                    catch (Exception)
                    {
                        FileHelper.Delete(path);
                        throw;
                    }
                    Step(dialog, context, token, entry.Item2, entry.Item1.Properties.Length ?? 0);
                }
            });
        }

        public async Task DownloadBlobAsync(ICloudBlobItem item, Stream stream, Func<bool> callback)
        {
            var file = ((FileItem)item).File;
            await Task.Run(() => file.DownloadAsync(stream, 0, -1));
        }

        /// <summary>
        /// B2 (v1) has no copy call: each file is read and written again under the target.
        /// </summary>
        private Task<bool> CopyMoveAsync(HandleRef owner, ICloudItem[] items, ICloudItem target, bool move)
        {
            var bucket = GetBucket(target);
            string prefix = GetPrefix(target);
            return RunAsync(owner, move ? OperationAction.Moving : OperationAction.Copying, GetFullName(items[0].GetParent()), async (dialog, context, token) =>
            {
                var files = await CollectAsync(items, true, token.Token);
                Start(dialog, context, files.Count, files.Sum(x => x.Item1.Properties.Length ?? 0));
                var storage = new BackBlazeStorage(bucket.Account);
                foreach (var entry in files)
                {
                    await CopyFileAsync(entry.Item1, storage, bucket, prefix + entry.Item2);
                    if (move)
                        await entry.Item1.DeleteAllVersionsAsync();
                    Step(dialog, context, token, entry.Item2, entry.Item1.Properties.Length ?? 0);
                }
                foreach (var item in items)
                {
                    var name = item is FolderItem ? item.Name + "/" : item.Name;
                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, GetChild(target, name));
                    if (move)
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                }
            });
        }

        private static async Task CopyFileAsync(B2File source, BackBlazeStorage storage, B2Bucket bucket, string name)
        {
            string temp = Path.GetTempFileName();
            try
            {
                using (var stream = new FileStream(temp, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 81920, FileOptions.DeleteOnClose))
                {
                    await source.DownloadAsync(stream, 0, -1);
                    stream.Position = 0;
                    await storage.UploadAsync(bucket, name, stream, null);
                }
            }
            finally
            {
                FileHelper.Delete(temp);
            }
        }

        public Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            return CopyMoveAsync(owner, items, target, false);
        }

        public async Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            foreach (var item in items.Where(CanDelete))
            {
                try
                {
                    await Task.Run(() => DeleteItemAsync(item, CancellationToken.None));
                    NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);
                }
            }
        }

        /// <summary>Deletes every version of a file, of each file in a folder, or a bucket with its files.</summary>
        private static async Task DeleteItemAsync(ICloudItem item, CancellationToken token)
        {
            if (item is FileItem)
            {
                await ((FileItem)item).File.DeleteAllVersionsAsync();
                return;
            }
            var bucket = GetBucket(item);
            var storage = new BackBlazeStorage(bucket.Account);
            foreach (var file in await storage.ListFilesAsync(bucket, GetPrefix(item), true, token))
            {
                token.ThrowIfCancellationRequested();
                await storage.DeleteFileVersionAsync(file.Path, file.Properties.Id);
            }
            if (item is BucketItem)
            {
                await storage.DeleteBucketAsync(bucket);
            }
        }

        public async Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
            string query = items.Length > 1
                ? string.Format(Resources.DeleteMultipleItems, items.Length)
                : string.Format(items[0] is BucketItem ? Resources.DeleteBucket : items[0] is FolderItem ? Resources.DeleteFolder : Resources.DeleteFile, items[0].Name);

            await RunAsync(owner, OperationAction.Deleting, GetFullName(items[0].GetParent()), async (dialog, context, token) =>
            {
                Send(dialog, () =>
                {
                    if (TaskDialogMessageBox.Show(dialog.Handle, query, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        token.Cancel();
                });
                token.Token.ThrowIfCancellationRequested();
                Start(dialog, context, items.Length, 0);
                foreach (var item in items)
                {
                    await DeleteItemAsync(item, token.Token);
                    NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                    Step(dialog, context, token, item.Name, 0);
                }
            });
        }

        /// <summary>
        /// An account changes its display name (true is returned); a file or folder is copied to
        /// the new name beside it and the old one is deleted.
        /// </summary>
        public async Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (string.IsNullOrEmpty(newName)) throw new ArgumentNullException("newName");

            if (item is AccountItem)
            {
                item.StorageAccount.AccountInfo.DisplayName = newName;
                await Task.Run(() => IoC.Resolve<IAccountManager>().Save());
                return true;
            }

            var parent = item.GetParent();
            var bucket = GetBucket(item);
            string prefix = GetPrefix(parent);
            bool done = await RunAsync(owner, OperationAction.Renaming, GetFullName(parent), async (dialog, context, token) =>
            {
                var files = await CollectAsync(new[] { item }, true, token.Token);
                Start(dialog, context, files.Count, files.Sum(x => x.Item1.Properties.Length ?? 0));
                var storage = new BackBlazeStorage(bucket.Account);
                foreach (var entry in files)
                {
                    string rest = item is FolderItem ? entry.Item2.Substring(item.Name.Length) : string.Empty;
                    await CopyFileAsync(entry.Item1, storage, bucket, prefix + newName + rest);
                    await entry.Item1.DeleteAllVersionsAsync();
                    Step(dialog, context, token, entry.Item2, entry.Item1.Properties.Length ?? 0);
                }
            });
            if (done)
            {
                NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, item, GetChild(parent, item is FolderItem ? newName + "/" : newName));
            }
            return false;
        }

        public void CreateNewFolder(HandleRef owner, ICloudItem parent)
        {
            FormHelper.ShowForm(owner, new CreateNewFolderForm(parent));
        }

        public void CreateNewContainer(HandleRef owner, ICloudItem parent)
        {
            FormHelper.ShowForm(owner, new CreateNewBucketForm(parent));
        }

        public void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            if (items == null || items.Length == 0) return;

            if (items.All(x => x is BucketItem))
            {
                FormHelper.ShowForm(owner, new BucketPropertiesForm(items));
            }
            else if (items.All(x => x is FileItem))
            {
                FormHelper.ShowForm(owner, new FilePropertiesForm(items));
            }
        }

        #endregion

        #region Drag and drop

        public KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget)
        {
            return new KeyValuePair<string, object>[0];
        }

        public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, int keyState = 0)
        {
            if (data != null && data.GetDataPresent(DataFormats.FileDrop) && SupportsPaste(target))
                return allowedEffects & DragDropEffects.Copy;
            return DragDropEffects.None;
        }

        /// <summary>Local files dropped on a bucket or folder are uploaded.</summary>
        public async Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target)
        {
            var files = dataObj.GetData(DataFormats.FileDrop) as string[];
            if (files != null && files.Length > 0 && SupportsPaste(target))
            {
                await UploadAsync(owner, files, target, UploadBehavior.None, null);
            }
        }

        #endregion

        #region Columns

        public ColumnHeader[] GetCustomColumns()
        {
            return new ColumnHeader[0];
        }

        public object GetColumnValue(ICloudItem item, int columnIndex)
        {
            return null;
        }

        public void LoadColumns(Dictionary<StorageAccountType, List<int>> state)
        {
        }

        public void SaveColumns(Dictionary<StorageAccountType, List<int>> state)
        {
        }

        /// <summary>Folders before files, then by name.</summary>
        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            int result = (x is FileItem ? 1 : 0).CompareTo(y is FileItem ? 1 : 0);
            if (result == 0)
                result = string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
            return sortDescending ? -result : result;
        }

        #endregion
    }
}
