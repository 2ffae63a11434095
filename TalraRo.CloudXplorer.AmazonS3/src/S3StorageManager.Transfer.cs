using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AmazonS3
{
    /// <summary>
    /// The private helpers of the upload, download and delete jobs.
    /// </summary>
    public partial class S3StorageManager
    {
        /// <summary>
        /// A local file or folder to upload; the root node holds the selected paths.
        /// </summary>
        private class UploadNode
        {
            public string Path;
            public bool IsDirectory;
            public long Size;
            public readonly List<UploadNode> Children = new List<UploadNode>();
        }

        private static UploadNode BuildTree(string[] items)
        {
            var root = new UploadNode { IsDirectory = true };
            foreach (var item in items)
            {
                root.Children.Add(BuildNode(item));
            }
            return root;
        }

        private static UploadNode BuildNode(string path)
        {
            if (Directory.Exists(path))
            {
                var node = new UploadNode { Path = path, IsDirectory = true };
                foreach (var entry in Directory.GetFileSystemEntries(path).OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
                {
                    node.Children.Add(BuildNode(entry));
                }
                return node;
            }
            return new UploadNode { Path = path, Size = new FileInfo(path).Length };
        }

        /// <summary>
        /// Maps every node below the root to its target: an S3Folder for a folder, an S3Object for a
        /// file. The selected paths land directly in the target.
        /// </summary>
        private static Dictionary<UploadNode, object> CreateMap(UploadNode root, ICloudItem target)
        {
            var map = new Dictionary<UploadNode, object>();
            foreach (var child in root.Children)
            {
                AddToMap(map, child, Path.GetFileName(child.Path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)), target);
            }
            return map;
        }

        private static void AddToMap(Dictionary<UploadNode, object> map, UploadNode node, string relativeName, ICloudItem target)
        {
            if (node.IsDirectory)
            {
                map[node] = target.GetTargetFolder(relativeName);
                foreach (var child in node.Children)
                {
                    AddToMap(map, child, relativeName + "/" + Path.GetFileName(child.Path), target);
                }
            }
            else
            {
                map[node] = target.GetTargetObject(relativeName);
            }
        }

        private static long CalculateSize(UploadNode node)
        {
            return node.IsDirectory ? node.Children.Sum(x => CalculateSize(x)) : node.Size;
        }

        private static IEnumerable<UploadNode> Flatten(UploadNode node)
        {
            return new[] { node }.Concat(node.Children.SelectMany(Flatten));
        }

        /// <summary>
        /// Creates the folders and uploads the files of the tree, several at a time. Existing
        /// objects are asked about unless forceOverwrite; files of at least LargeBlockSize go up in
        /// parts, and an unfinished upload of the same object can be resumed.
        /// </summary>
        private async Task UploadFolderAsync(
            UploadNode root,
            bool forceOverwrite,
            bool compress,
            Tuple<SynchronizationContext, ParallelState, CancellationTokenSource, OperationsProgressDialog> state,
            S3BucketEncryptionPolicy encryptionPolicy,
            Dictionary<UploadNode, object> map,
            Action<UploadNode, S3Object> uploaded)
        {
            var context = state.Item1;
            var parallel = state.Item2;
            var token = state.Item3;
            var dialog = state.Item4;
            var nodes = Flatten(root).Where(x => x != root).ToList();
            var skipAll = false;
            var overwriteAll = forceOverwrite;

            foreach (var folderNode in nodes.Where(x => x.IsDirectory))
            {
                var folder = (S3Folder)map[folderNode];
                await folder.CreateAsync();
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));
            }

            var files = nodes.Where(x => !x.IsDirectory).ToList();
            await ParallelHelper.ForEachAsync(Enumerable.Range(0, files.Count), TaskHelper.UploadDop, async idx =>
            {
                var node = files[idx];
                var obj = (S3Object)map[node];
                var chunk = parallel.AddChunk();

                context.Send(_ =>
                {
                    dialog.ItemPath = node.Path;
                    if (dialog.IsCancelled)
                    {
                        token.Cancel();
                    }
                }, null);
                token.Token.ThrowIfCancellationRequested();

                if (!overwriteAll && await obj.ExistsAsync())
                {
                    var skip = skipAll;
                    if (!skipAll)
                    {
                        lock (context)
                        {
                            context.Send(_ =>
                            {
                                if (token.IsCancellationRequested || overwriteAll || skipAll)
                                {
                                    skip = skipAll;
                                    return;
                                }
                                bool applyToAll;
                                switch (TaskDialogHelper.RequestOverwriteObject(dialog.Handle, obj.Name, out applyToAll))
                                {
                                    case DialogResult.Cancel:
                                        token.Cancel();
                                        break;
                                    case DialogResult.Ignore:
                                        skip = true;
                                        break;
                                }
                                skipAll = skip && applyToAll;
                                overwriteAll = !skip && applyToAll;
                            }, null);
                        }
                        token.Token.ThrowIfCancellationRequested();
                    }
                    if (skip)
                    {
                        parallel.SetProgress(chunk, node.Size);
                        return;
                    }
                }

                ApplyDefaults(obj, encryptionPolicy);

                var fileName = node.Path;
                var tempFileName = default(string);
                try
                {
                    if (compress)
                    {
                        // The gzip copy is what goes up; the object says so in its encoding.
                        tempFileName = Path.GetTempFileName();
                        using (var input = File.OpenRead(node.Path))
                        using (var output = new GZipStream(File.Create(tempFileName), CompressionMode.Compress))
                        {
                            await input.CopyToAsync(output);
                        }
                        fileName = tempFileName;
                        obj.Properties.ContentEncoding = "gzip";
                    }

                    obj.Properties.Length = new FileInfo(fileName).Length;
                    Func<long, bool> callback = bytes => parallel.SetProgress(chunk, bytes) || token.IsCancellationRequested;

                    if (obj.Properties.Length >= S3Object.LargeBlockSize)
                    {
                        await PutLargeAsync(obj, fileName, !overwriteAll, callback, context, dialog, token);
                    }
                    else
                    {
                        using (var stream = File.OpenRead(fileName))
                        {
                            await obj.PutAsync(stream, callback);
                        }
                    }
                }
                finally
                {
                    if (tempFileName != null)
                    {
                        FileHelper.Delete(tempFileName);
                    }
                }

                uploaded(node, obj);
            }, token.Token);
        }

        /// <summary>
        /// A multipart upload; an unfinished upload of the same object is offered for resuming.
        /// </summary>
        private static async Task PutLargeAsync(S3Object obj, string fileName, bool ask, Func<long, bool> callback,
            SynchronizationContext context, OperationsProgressDialog dialog, CancellationTokenSource token)
        {
            var resume = true;
            try
            {
                await obj.PutLargeAsync(() => File.OpenRead(fileName), s => s.Dispose(), ask, true, callback);
                return;
            }
            catch (Amazon.S3.AmazonS3Exception ex) when (ask && ex.StatusCode == System.Net.HttpStatusCode.Conflict && ex.Data.Contains("upload"))
            {
                var upload = (S3MultipartUpload)ex.Data["upload"];
                context.Send(_ =>
                {
                    bool applyToAll;
                    switch (TaskDialogHelper.RequestResumeMultipartUpload(dialog.Handle, obj.Name, upload, out applyToAll))
                    {
                        case DialogResult.Cancel:
                            token.Cancel();
                            break;
                        case DialogResult.Retry:
                            resume = false;
                            break;
                    }
                }, null);
            }
            token.Token.ThrowIfCancellationRequested();
            await obj.PutLargeAsync(() => File.OpenRead(fileName), s => s.Dispose(), false, resume, callback);
        }

        /// <summary>
        /// The default headers of the enclosing folders or bucket, the headers known for the name,
        /// and the bucket's encryption policy.
        /// </summary>
        private static void ApplyDefaults(S3Object obj, S3BucketEncryptionPolicy encryptionPolicy)
        {
            var defaultAttributes = IoC.Resolve<DefaultAttributesManager>().GetRecursive(new ObjectItem(obj));
            if (defaultAttributes != null)
            {
                if (!string.IsNullOrEmpty(defaultAttributes.ContentType)) obj.Properties.ContentType = defaultAttributes.ContentType;
                if (!string.IsNullOrEmpty(defaultAttributes.ContentEncoding)) obj.Properties.ContentEncoding = defaultAttributes.ContentEncoding;
                if (!string.IsNullOrEmpty(defaultAttributes.ContentLanguage)) obj.Properties.ContentLanguage = defaultAttributes.ContentLanguage;
                if (!string.IsNullOrEmpty(defaultAttributes.CacheControl)) obj.Properties.CacheControl = defaultAttributes.CacheControl;
                if (!string.IsNullOrEmpty(defaultAttributes.ContentDisposition)) obj.Properties.ContentDisposition = defaultAttributes.ContentDisposition.Replace("$FILENAME", obj.Name);
            }
            if (string.IsNullOrEmpty(obj.Properties.ContentType))
            {
                obj.Properties.ContentType = ContentTypeManager.GetContentType(obj.Name);
            }
            if (string.IsNullOrEmpty(obj.Properties.CacheControl))
            {
                obj.Properties.CacheControl = CacheControlManager.GetCacheControl(obj.Name);
            }
            if (encryptionPolicy != null)
            {
                obj.Properties.Encryption = encryptionPolicy.Method;
                if (encryptionPolicy.Method == S3EncryptionMethod.KMS)
                {
                    obj.Properties.EncryptionKeyId = encryptionPolicy.KeyArn;
                }
            }
        }

        /// <summary>
        /// The local path of a downloaded object: its path below the source, under the target folder.
        /// </summary>
        private string GetTargetFile(string target, ICloudItem source, ICloudBlobItem item)
        {
            var relative = GetRelativePath(item, source) ?? item.Name;
            return Path.Combine(target, ObjectHelper.ObjectNameToFileName(relative));
        }

        /// <summary>
        /// Asks about an existing local file (unless an earlier answer applies to all), then
        /// downloads the object into it. The answer is settled before the returned task starts.
        /// </summary>
        private Task DownloadFileAsync(HandleRef owner, ref bool skipAll, ref bool overwriteAll, ICloudItem item, string fileName,
            DownloadBehavior behavior, Func<string, bool> changeFunction, ParallelState parallelState)
        {
            if (File.Exists(fileName) && !overwriteAll && !behavior.HasFlag(DownloadBehavior.Overwrite))
            {
                if (skipAll)
                {
                    return Task.WhenAll();
                }
                var window = Control.FromHandle(owner.Handle);
                var answer = DialogResult.OK;
                var applyToAll = false;
                if (window != null)
                {
                    window.Invoke(new Action(() => answer = TaskDialogHelper.RequestOverwriteFile(window, fileName, out applyToAll)));
                }
                if (answer == DialogResult.Cancel)
                {
                    throw new OperationCanceledException();
                }
                skipAll = answer == DialogResult.Ignore && applyToAll;
                overwriteAll = answer != DialogResult.Ignore && applyToAll;
                if (answer == DialogResult.Ignore)
                {
                    return Task.WhenAll();
                }
            }
            return DownloadFileAsync(item, fileName, behavior, changeFunction, parallelState);
        }

        private async Task DownloadFileAsync(ICloudItem item, string fileName, DownloadBehavior behavior,
            Func<string, bool> changeFunction, ParallelState parallelState)
        {
            if (changeFunction(fileName))
            {
                throw new OperationCanceledException();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            var chunk = parallelState.AddChunk();
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    var objectItem = item as ObjectItem;
                    if (objectItem != null)
                    {
                        // A listing carries no content encoding; the headers tell whether the
                        // object is gzip-encoded.
                        await objectItem.Object.GetPropertiesAsync();
                    }
                    if (objectItem != null && !"gzip".Equals(objectItem.Object.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
                    {
                        await objectItem.Object.GetAsync(stream, bytes => parallelState.SetProgress(chunk, bytes));
                    }
                    else
                    {
                        await DownloadBlobAsync((ICloudBlobItem)item, stream, () => changeFunction(fileName));
                    }
                }
                var lastModified = item.LastModifiedUtc;
                if (behavior.HasFlag(DownloadBehavior.SetTimestamp) && lastModified.HasValue)
                {
                    File.SetLastWriteTimeUtc(fileName, lastModified.Value);
                }
            }
            catch (Exception ex)
            {
                // With IgnoreErrors a failed item leaves its (empty) file and the rest go on.
                if (ex.IsCanceled() || !behavior.HasFlag(DownloadBehavior.IgnoreErrors))
                {
                    throw;
                }
                Log.Exception(ex);
            }
            finally
            {
                // The caller reports the finished item's bytes itself.
                parallelState.SetProgress(chunk, 0);
            }
        }

        /// <summary>
        /// Deletes one item: a bucket with all its objects and versions, a folder with everything
        /// below it, or an object (a listed older version by its version ID).
        /// </summary>
        private async Task SilentDeleteItemAsync(ICloudItem source, ICloudItem item)
        {
            var bucketItem = item as BucketItem;
            var folderItem = item as FolderItem;
            if (bucketItem != null || folderItem != null)
            {
                var children = bucketItem != null
                    ? await bucketItem.Bucket.ListObjectsHierarchyAsync(true)
                    : await folderItem.Folder.ListObjectsHierarchyAsync(true);
                var objects = children.OfType<S3Object>().ToList();
                if (folderItem != null)
                {
                    objects.Add(folderItem.Folder.Bucket.GetObjectReference(folderItem.Folder.Prefix));
                }
                await ParallelHelper.ForEachAsync(Enumerable.Range(0, objects.Count), TaskHelper.Dop, async idx =>
                {
                    var obj = objects[idx];
                    try
                    {
                        await obj.DeleteAsync(obj.Properties.VersionId != null);
                    }
                    catch (Amazon.S3.AmazonS3Exception ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                    }
                }, CancellationToken.None);
                if (bucketItem != null)
                {
                    await bucketItem.Bucket.DeleteAsync();
                }
                NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                return;
            }

            var objectItem = item as ObjectItem;
            if (objectItem != null)
            {
                // A listed older version (or delete marker) goes by its version ID; the live
                // object by its key.
                await objectItem.Object.DeleteAsync(objectItem.IsGhost);
                NotificationManager.ChangeNotify(objectItem.IsPlaceholder ? NotificationEvent.ChildrenChanged : NotificationEvent.ItemDeleted,
                    objectItem.IsPlaceholder ? item.GetParent() : item);
            }
        }
    }
}
