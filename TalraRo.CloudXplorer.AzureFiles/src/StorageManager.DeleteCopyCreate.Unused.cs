/*
 * Runs three bulk Azure Files operations, each reporting progress to an OperationsProgressDialog
 * through the given SynchronizationContext. DeleteItemsAsync removes shares or files in parallel.
 * CopyItemsAsync picks a unique target name for each file, copies the file into the target folder
 * and then deletes the original. CreateItemsAsync creates dropped directories one at a time and
 * then writes dropped file streams in parallel. Each operation turns a dialog cancel into
 * token.Cancel(), passes the token to ParallelHelper.ForEachAsync, and reports changes through
 * NotificationManager.ChangeNotify.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

using Infrastructure = TalraRo.CloudXplorer.AzureFiles.Infrastructure;

using Common = TalraRo.CloudXplorer.Common;
using NativeInterfaces = TalraRo.CloudXplorer.Common.NativeInterfaces;
using Helpers = TalraRo.CloudXplorer.AzureFiles.Helpers;


namespace TalraRo.CloudXplorer.AzureFiles
{
    /// <summary>
    /// Storage Manager implementation for Azure Files
    /// </summary>
    public partial class StorageManager : Common.Storage.IStorageManager
    {
        /// <summary>
        /// Deletes each share or file in parallel, up to TaskHelper.DeleteDop at a time. Every item
        /// must be a ShareItem or a FileItem, or the casts below throw.
        /// </summary>
        public async Task DeleteItemsAsync(
            IList<Common.Storage.ICloudItem> fileItems,
            Common.Storage.ICloudItem source,
            SynchronizationContext context,
            OperationsProgressDialog dialog,
            CancellationTokenSource token)
        {
            // The work list holds indexes into fileItems, so its Count also serves as the
            // denominator for the percentage.
            List<int> workItems = Enumerable.Range(0, fileItems.Count).ToList();

            async Task Delete(int index)
            {
                Common.Storage.ICloudItem item = fileItems[index];
                // Shares are shown by their own name. Files are shown by their path relative to
                // the source item.
                string relativeName = item is ShareItem ? ((ShareItem)item).Name :
                    GetRelativePath((FileItem)item, source);

                // Send is synchronous, so the dialog has been updated and checked for cancel
                // before this item is deleted.
                context.Send(_ =>
                {
                    dialog.ItemPath = string.Format(
                        "{0}:{1}",
                        source is AccountItem || source is ShareItem ?
                            Properties.Resources.Root : Common.FormatHelper.FormatEllipsis(source.Name, 10),
                        relativeName);
                    // The percentage uses Count before it is incremented. With 4 items, the third
                    // delete shows 2*100/4 = 50, and the first always shows 0.
                    dialog.Value = dialog.Count * 100UL / (ulong)workItems.Count;

                    // Add the file size to the total size of the operation
                    dialog.Size += (ulong)item.Size.GetValueOrDefault();

                    dialog.Count += 1UL;

                    if (dialog.IsCancelled)
                    {
                        token.Cancel();
                    }
                }, null);

                // Throws when the dialog was cancelled or the token was cancelled elsewhere, so
                // the item is left in place.
                token.Token.ThrowIfCancellationRequested();

                if (item is ShareItem)
                    await ((ShareItem)item).Share.DeleteAsync();
                else
                    await ((FileItem)item).File.DeleteAsync();


                // Anything that is not a FileItem, such as a share, is reported as a folder
                // removal.
                Common.Infrastructure.NotificationManager.ChangeNotify(
                    item is FileItem ? Common.Infrastructure.NotificationEvent.FileRemove : Common.Infrastructure.NotificationEvent.FolderRemove,
                    item);
            }

            await ParallelHelper.ForEachAsync(workItems, TaskHelper.DeleteDop, Delete, token.Token);
        }

        /// <summary>
        /// Moves files into targetFolder: each one is copied under a unique name and then its
        /// source is deleted. Every item must be a FileItem.
        /// </summary>
        public async Task CopyItemsAsync(
            IList<Common.Storage.ICloudItem> fileItems,
            Infrastructure.Folder targetFolder,
            Common.Storage.ICloudItem source,
            SynchronizationContext context,
            OperationsProgressDialog dialog,
            CancellationTokenSource token)
        {
            List<Func<Task>> workItems = new List<Func<Task>>();

            System.Func<Task> workItem;
            string targetName;

            // Names are resolved here, one by one and before any copy starts, so the chosen names
            // are all fixed before the parallel work begins.
            foreach (Common.Storage.ICloudItem item in fileItems)
            {
                Infrastructure.File file = ((FileItem)item).File;

                // Get the name of the file in the destination.
                targetName = await NameHelper.GetUniqueNameAsync(
                    targetFolder,
                    item.Parent,
                    item.Name);

                Infrastructure.File newFile = targetFolder.GetFile(targetName);

                // The closure uses item, file and newFile from this iteration, so each queued task
                // acts on its own file.
                workItem = async () =>
                {
                    context.Send(_ =>
                    {
                        dialog.ItemPath = string.Format(
                            "{0}:{1}",
                            Common.FormatHelper.FormatEllipsis(source.Name, 10),
                            item.Name);

                        if (dialog.IsCancelled)
                        {
                            token.Cancel();
                        }
                    }, null);

                    token.Token.ThrowIfCancellationRequested();

                    // The copy finishes before anything is announced or deleted.
                    await file.CopyAsync(newFile, true);

                    Common.Infrastructure.NotificationManager.ChangeNotify(
                        Common.Infrastructure.NotificationEvent.FileAdd,
                        new FileItem(newFile));

                    // A cancel seen here leaves both the new copy and the original in place.
                    token.Token.ThrowIfCancellationRequested();

                    await file.DeleteAsync();

                    Common.Infrastructure.NotificationManager.ChangeNotify(
                        Common.Infrastructure.NotificationEvent.FileRemove,
                        item);
                };

                workItems.Add(workItem);
            }

            // Each queued lambda is invoked by the parallel helper, up to TaskHelper.UploadDop at
            // a time.
            await ParallelHelper.ForEachAsync(workItems, TaskHelper.UploadDop, x => x(), token.Token);
        }

        /// <summary>
        /// Writes dropped shell content under target. Directories are created first and in order,
        /// so parent folders exist before the file streams are saved in parallel.
        /// </summary>
        public async Task CreateItemsAsync(
            NativeInterfaces.IShellItem source,
            FileDescriptor[] items,
            System.Runtime.InteropServices.ComTypes.IDataObject comDataObj,
            Common.Storage.ICloudItem target,
            bool forceOverwrite,
            SynchronizationContext context,
            OperationsProgressDialog dialog,
            CancellationTokenSource token)
        {
            bool skipAll = false;
            bool resumeAll = false;
            // Starts from forceOverwrite and is switched on once any file-check prompt reports an
            // overwrite.
            bool overwriteAll = forceOverwrite;
            long itemsSoFar = 0;

            // Only file sizes are summed. Directories carry no bytes, so the total can be zero
            // when every item is a directory.
            long totalBytes = items
                .Where(x => !x.FileAttributes.HasFlag(System.IO.FileAttributes.Directory))
                .Sum(x => x.Size);

            context.Send(_ =>
            {
                dialog.Mode = Common.Interop.OperationMode.FileAndDirDetermination;
                dialog.ShowsTimeRemaining = true;
                dialog.TotalValue = 100UL;
                dialog.TotalCount = (ulong)items.Length;
                dialog.TotalSize = (ulong)totalBytes;
            }, null);

            token.Token.ThrowIfCancellationRequested();

            // Folders are created one at a time. itemsSoFar counts each one toward dialog.Count.
            foreach (FileDescriptor item in items.Where(x => x.FileAttributes.HasFlag(System.IO.FileAttributes.Directory)))
            {
                Infrastructure.Folder folder = Helpers.FileHelper.GetTargetFolder(target, item.FileName);

                await folder.CreateAsync(false);

                // Set the UI to show the test for the file
                Common.Infrastructure.NotificationManager.ChangeNotify(
                    Common.Infrastructure.NotificationEvent.FolderAdd,
                    new FolderItem(folder));

                // Update counts
                itemsSoFar++;

                // Update the UI
                context.Send(_ => dialog.Count = (ulong)itemsSoFar, null);

                token.Token.ThrowIfCancellationRequested();
            }

            // The callback receives the bytes completed so far. With 250 of 1000 bytes done, Value
            // is 25. It returns whether cancellation has been requested.
            ParallelState parallel = new ParallelState(items.Length, completed =>
            {
                // Set the UI to show the test for the file
                context.Send(_ =>
                {
                    // Guards the division when no file bytes are expected.
                    if (totalBytes > 0)
                    {
                        dialog.Value = (ulong)((completed * 100L) / totalBytes);
                    }
                    dialog.Size = (ulong)completed;
                    // Uses CompareExchange with equal values as an atomic read of itemsSoFar,
                    // because other tasks may be running.
                    dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                    if (dialog.IsCancelled)
                    {
                        token.Cancel();
                    }
                }, null);

                return token.IsCancellationRequested;
            });


            // Handles one descriptor index. Every index, directories included, comes through here,
            // but only stream media are saved.
            async Task Func(int idx)
            {
                System.Runtime.InteropServices.ComTypes.IStream mem = null;
                byte[] buffer = new byte[TaskHelper.BufferSize];
                IntPtr ptrBuffer = Marshal.AllocCoTaskMem(sizeof(int));

                try
                {
                    FileDescriptor item = items[idx];

                    // Fills medium and mem for this index from the data object. The item's size is
                    // then added to the shared progress before any bytes are written.
                    FileDataObject.FetchContent(comDataObj, idx, ref item, out STGMEDIUM medium, out mem);
                    parallel.Increase(item.Size);

                    switch (medium.tymed)
                    {
                        case TYMED.TYMED_ISTREAM:
                            {
                                context.Send(_ =>
                                {
                                    dialog.ItemPath = item.FileName;
                                }, null);

                                // This method will ask the user to set how to handle an existing file
                                // if you set the windows settings to not warns the user, this will always
                                // return a modified file name
                                string fileName;
                                // wasSkipped stops the save. overwrite, once set, is carried into
                                // overwriteAll for the rest of the run.
                                bool wasSkipped = HandleFileCheckRule(ref item, target, out fileName, out bool overwrite);
                                if (overwrite)
                                {
                                    overwriteAll = true;
                                }

                                // Upload only if we should not skip this file
                                if (!wasSkipped)
                                {
                                    SaveStreamToFile(fileName, mem);
                                }

                                break;
                            }
                    }
                }
                finally
                {
                    // The COM stream is released even when the fetch or the save throws.
                    if (mem != null)
                    {
                        Marshal.ReleaseComObject(mem);
                    }
                    Marshal.FreeCoTaskMem(ptrBuffer);
                }
            }
            // Each descriptor index is run with at most TaskHelper.UploadDop concurrent calls.
            await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.UploadDop, Func, token.Token);
        }
    }
}
