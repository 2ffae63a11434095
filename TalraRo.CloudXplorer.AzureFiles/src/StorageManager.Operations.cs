using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.NativeInterfaces;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AzureFiles
{
    /// <summary>
    /// The pieces of the operation classes that the other parts of StorageManager call but do not hold.
    /// </summary>
    public partial class StorageManager
    {
        private sealed partial class DeleteFilesOperation
        {
            public long itemsSoFar;

            /// <summary>
            /// Deletes one share or file of the discovered work items and reports it to the dialog.
            /// </summary>
            internal async Task DeleteFileAsync(int idx)
            {
                var item = fileItems[idx];
                if (item is ShareItem)
                {
                    await ((ShareItem)item).Share.DeleteAsync();
                }
                else
                {
                    await ((FileItem)item).File.DeleteAsync();
                }

                NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);

                var relativeName = item is FileItem ? owner.manager.GetRelativePath((ICloudBlobItem)item, owner.source) : item.Name;
                new FolderProgress { files = this, relativeName = relativeName }.ReportDeleted(null);
                owner.token.Token.ThrowIfCancellationRequested();
            }
        }

        private sealed class FolderProgress
        {
            public DeleteFilesOperation files;
            public string relativeName;

            /// <summary>Counts one more deleted item; runs on the dialog's thread.</summary>
            internal void ReportDeleted(object state)
            {
                var owner = files.owner;
                owner.context.Send(_ =>
                {
                    owner.dialog.ItemPath = string.Format("{0}:{1}",
                        owner.source is ICloudContainerItem || owner.source is AccountItem ? Resources.Root : FormatHelper.FormatEllipsis(owner.source.Name, 10),
                        relativeName);
                    owner.dialog.Count = (ulong)Interlocked.Increment(ref files.itemsSoFar);
                    owner.dialog.Value = owner.dialog.Count * 100 / (ulong)Math.Max(1, files.workItems.Count);
                    if (owner.dialog.IsCancelled)
                        owner.token.Cancel();
                }, null);
            }
        }

        private sealed partial class DownloadWork
        {
            public StorageManager storageClient => operation.manager;
            public ICloudItem source => operation.source;
            public string targetPath => operation.target;
            public SynchronizationContext context => operation.context;
            public OperationsProgressDialog dialog => operation.dialog;
            public CancellationTokenSource token => operation.token;
            public DownloadBehavior behavior => operation.behavior;

            internal Task DownloadItemAsync(int idx)
            {
                return operation.manager.DownloadFileTaskAsync(this, idx);
            }
        }

        private sealed class DataObjectUploadOperation
        {
            public OperationsProgressDialog dialog;
            public CancellationTokenSource token;
            public FileDescriptor[] items;
            public ICloudItem target;
            public SynchronizationContext context;
            public IShellItem source;
            public StorageManager manager;
            public System.Runtime.InteropServices.ComTypes.IDataObject comDataObj;
            public bool forceOverwrite;

            /// <summary>
            /// Creates the dropped folders first, then uploads the dropped file contents in parallel.
            /// </summary>
            internal async Task RunAsync()
            {
                var upload = new DataObjectUpload { operation = this, overwriteAll = forceOverwrite };
                upload.totalBytes = items.Where(x => !x.FileAttributes.HasFlag(FileAttributes.Directory)).Sum(x => x.Size);
                context.Send(_ =>
                {
                    dialog.Mode = OperationMode.Run;
                    dialog.ShowsTimeRemaining = true;
                    dialog.TotalValue = 100;
                    dialog.TotalCount = (ulong)items.Length;
                    dialog.TotalSize = (ulong)upload.totalBytes;
                }, null);

                foreach (var item in items.Where(x => x.FileAttributes.HasFlag(FileAttributes.Directory)))
                {
                    var folder = FileHelper.GetTargetFolder(target, FileHelper.AdjustFileName(item.FileName));
                    await folder.CreateAsync(false);
                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));

                    Interlocked.Increment(ref upload.itemsSoFar);
                    context.Send(_ => upload.ShowFolderProgress(item), null);
                    token.Token.ThrowIfCancellationRequested();
                }

                upload.parallel = new ParallelState(items.Length, null);
                await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.UploadDop, upload.UploadItemAsync, token.Token);
            }
        }

        private sealed partial class DataObjectUpload
        {
            public DataObjectUploadOperation operation;
            public long itemsSoFar;
            public long totalBytes;
            public ParallelState parallel;
            public bool overwriteAll;
            public bool resumeAll;
            public bool skipAll;
        }
    }
}
