using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.Helpers
{
    /// <summary>
    /// Item steps of the upload and download jobs.
    /// </summary>
    internal static class CloudItemHelper
    {
        /// <summary>
        /// The children of a container, folder or account, listed through its storage manager.
        /// </summary>
        public static IEnumerable<ICloudItem> GetItems(this ICloudItem item)
        {
            return IoC.Resolve<IStorageManager>(item.StorageAccount.Type)
                .ListAsync(default(HandleRef), item, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result;
        }

        /// <summary>
        /// Creates (with its placeholder) the folder named after a local folder under target;
        /// folderPath is its blob-name prefix relative to target.
        /// </summary>
        public static Folder CreateTargetFolderForFile(this ICloudItem target, string fileName, out string folderPath)
        {
            folderPath = FileHelper.FileNameToBlobName(Path.GetFileName(fileName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))) + "/";
            var folder = BlobHelper.GetTargetFolder(target, folderPath.TrimEnd('/'));
            folder.CreateAsync().Wait();
            return folder;
        }

        /// <summary>
        /// Items inside a mounted archive or image would need a local copy to upload into; this
        /// plug-in's mounts are read-only, so only plain targets (null: no copy) are accepted.
        /// </summary>
        public static Task<TempCloudItem> DownloadTempIfNeededAsync(this ICloudItem target)
        {
            if (target is IMountItem || target is IMountPoint)
            {
                throw new NotSupportedException();
            }

            return Task.FromResult<TempCloudItem>(null);
        }
    }

    /// <summary>
    /// A local copy of an upload target, written back after the upload.
    /// </summary>
    internal sealed class TempCloudItem : IDisposable
    {
        public string FileName { get; set; }

        public Task<bool> UploadTempIdAsync(ICloudItem target)
        {
            return Task.FromResult(false);
        }

        public void Dispose()
        {
            FileHelper.Delete(FileName);
        }
    }

    internal static class AccountStatisticsHelper
    {
        /// <summary>
        /// The bytes of the given items whose size is known (blobs and mounted files).
        /// </summary>
        public static long GetBlobItemsSize(IEnumerable<ICloudItem> items)
        {
            return items.OfType<ICloudBlobItem>().Sum(x => x.Size.GetValueOrDefault());
        }
    }
}
