/*
 * Drives the blob tool window's file operations on top of BlobToolWindowModel. It maps list rows
 * and tree nodes to blob items, puts them on the clipboard or takes them from drag and drop, and
 * runs copy, move, rename, upload, download and delete jobs. Clipboard and drop handlers check the
 * target first and then post the long job through SynchronizationContext, so the job starts after
 * the current UI event returns. Each job runs in an HourGlassForm work callback: it expands the
 * selection into a flat list with DiscoverBlobs or DiscoverFiles, processes entries one by one,
 * prompts on conflicts or errors through form.Invoke, and raises AzureChangeNotificationManager
 * events as blobs and folders change. The list helpers keep Model.CurrentItems, the virtual
 * ListView size and the model's cached item in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Common.UI;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.BlobService;
using TalraRo.AzureXplorer.UI;
using VSXtra.Shell;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer
{
    /// <summary>
    /// Keeps no state of its own beyond Model. Operations read or edit Model.CurrentItems,
    /// Model.CurrentDirectory or Model.HistoryJournal, and each long job builds its own
    /// HourGlassForm per call.
    /// </summary>
    internal class BlobToolWindowController
    {
        /// <summary>
        /// Name of the shell clipboard format that carries the preferred drop effect. The cut
        /// methods store Move under it, and GetDragDropEffectsForTarget(IDataObject) reads it back
        /// so that ClipPaste can tell a cut from a copy.
        /// </summary>
        private const string CFSTR_PREFERREDDROPEFFECT = "Preferred DropEffect";

        /// <summary>
        /// Set only in the constructor. All list, navigation and current-directory state this
        /// controller uses lives here.
        /// </summary>
        public BlobToolWindowModel Model { get; private set; }

        /// <summary>
        /// Only the container is passed on, to build the model; the view argument is not stored.
        /// </summary>
        public BlobToolWindowController(BlobUIControl view, Container container)
        {
            Model = new BlobToolWindowModel(container);
        }

        /// <summary>
        /// Records the node in the navigation journal, which CanGoBack, CanGoForward, GoBack and
        /// GoForward read later.
        /// </summary>
        public void AddToJournal(TreeNode node)
        {
            Model.HistoryJournal.Navigate(node);
        }

        /// <summary>
        /// The model's cached item is dropped before CurrentItems is reordered. Every method here
        /// that reorders, replaces or removes entries does the same, because list positions change.
        /// </summary>
        public void SortItems(SortType sortType)
        {
            Model.ClearCachedItem();
            Model.CurrentItems.Sort(new BlobItemComparer(sortType));
        }

        /// <summary>
        /// Maps view row indices to model items in the given order. For example, {2, 0} gives
        /// CurrentItems[2] and then CurrentItems[0]. An index outside CurrentItems throws from the
        /// list indexer.
        /// </summary>
        public IBlobItem[] GetItems(int[] items)
        {
            return items.Select(idx => Model.CurrentItems[idx]).Cast<IBlobItem>().ToArray();
        }

        /// <summary>
        /// Stores the selection as a serialized string under the IBlobItem[] type format. No
        /// preferred drop effect is set, so ClipPaste treats this data as a copy.
        /// </summary>
        public void ClipCopyItems(int[] items)
        {
            var data = new DataObject();
            // A serialized string is stored rather than the objects themselves, and ClipPaste
            // deserializes it again.
            data.SetData(typeof (IBlobItem[]), SerializationHelper.Serialize(GetItems(items)));
            Clipboard.SetDataObject(data);
        }

        /// <summary>
        /// Same as ClipCopyItems, but Move is also stored as the preferred drop effect, so the
        /// sources are deleted after ClipPaste copies them.
        /// </summary>
        public void ClipCutItems(int[] items)
        {
            var data = new DataObject();
            data.SetData(typeof(IBlobItem[]), SerializationHelper.Serialize(GetItems(items)));
            data.SetData(CFSTR_PREFERREDDROPEFFECT, DragDropEffects.Move);
            Clipboard.SetDataObject(data);
        }

        /// <summary>
        /// Cuts the single item held in the node's Tag. The Tag must be an IBlobItem, or the cast
        /// throws.
        /// </summary>
        public void ClipCutNode(TreeNode node)
        {
            var data = new DataObject();
            data.SetData(typeof(IBlobItem[]), SerializationHelper.Serialize(new[] { (IBlobItem) node.Tag }));
            data.SetData(CFSTR_PREFERREDDROPEFFECT, DragDropEffects.Move);
            Clipboard.SetDataObject(data);
        }

        /// <summary>
        /// Copy counterpart of ClipCutNode: one item taken from the node's Tag, with no preferred
        /// drop effect.
        /// </summary>
        public void ClipCopyNode(TreeNode node)
        {
            var data = new DataObject();
            data.SetData(typeof(IBlobItem[]), SerializationHelper.Serialize(new[] { (IBlobItem)node.Tag }));
            Clipboard.SetDataObject(data);
        }

        /// <summary>
        /// Reads the preferred drop effect from clipboard data. The value can be an enum or int, as
        /// this class stores it, or raw bytes or a stream from another source. Having no entry or
        /// any other type yields None, which ClipPaste treats as a copy.
        /// </summary>
        private static DragDropEffects GetDragDropEffectsForTarget(IDataObject data)
        {
            var obj = data.GetData(CFSTR_PREFERREDDROPEFFECT);
            if (obj != null)
            {
                if (obj is DragDropEffects || obj is int)
                {
                    return (DragDropEffects) obj;
                }
                
                if (obj is byte[] || obj is MemoryStream)
                {
                    // A byte array is wrapped in a stream so that both raw forms are read the same
                    // way. Only the first byte is taken as the effect, and that byte holds the
                    // Copy and Move bits.
                    var ms = obj as MemoryStream ?? new MemoryStream((byte[])obj);
                    return (DragDropEffects) new BinaryReader(ms).ReadByte();
                }
            }
            // Also reached when the entry exists but has none of the recognised types.
            return DragDropEffects.None;
        }

        /// <summary>
        /// Pastes the clipboard into Model.CurrentDirectory. Shell file drops become an upload, and
        /// serialized blob items become a copy or a move. Blob items are all checked before
        /// anything is done: the paste stops if any item comes from another storage account,
        /// already sits directly in the target, or is a directory that contains the target.
        /// </summary>
        public void ClipPaste()
        {
            var currDir = Model.CurrentDirectory;
            if (currDir == null)
            {
                // With no current directory there is nowhere to paste, so nothing happens.
                return;
            }

            var data = Clipboard.GetDataObject();

            // Move is chosen only when the clipboard carries the Move bit, which the cut methods
            // set. Copied data and data without the format give None, and therefore a copy.
            var move = (GetDragDropEffectsForTarget(data) & DragDropEffects.Move) == DragDropEffects.Move;

            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                // Full paths of the files and folders copied in the shell.
                var items = data.GetData(DataFormats.FileDrop) as string[];

                // Posted instead of called, so the paste handler returns before the modal progress
                // form opens. The upload uses block blobs, no forced overwrite and no compression.
                SynchronizationContext.Current.Post(obj => UploadItems(items, currDir, false, move, false, false), null);
            }
            else
            {
                // When the result is not an IBlobItem[], blobItems is null and nothing is pasted.
                var blobItems = SerializationHelper.Deserialize(data.GetData(typeof(IBlobItem[])) as string) as IBlobItem[];
                if (blobItems != null)
                {
                    foreach (var item in blobItems)
                    {
                        // A cross-account item ends the paste without any message. The target's
                        // account is read from the container itself or from the directory's
                        // container.
                        if (!item.Container.Account.Equals((currDir is Container ? ((Container)currDir).Account : ((BlobDirectory)currDir).Container.Account)))
                        {
                            return;
                        }

                        if (currDir is Container)
                        {
                            // For a container target, a top-level item from that same container
                            // would be pasted onto itself.
                            if (item.Parent == null && ((Container)currDir).Equals(item.Container))
                            {
                                VsMessageBox.Show(Resources.CannotPasteIntoSameOrNestedDirectory, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return;
                            }
                        }
                        else
                        {
                            // For a directory target, an item whose parent is the target is
                            // already in place.
                            if (((BlobDirectory) currDir).Equals(item.Parent))
                            {
                                VsMessageBox.Show(Resources.CannotPasteIntoSameOrNestedDirectory, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return;
                            }

                            // Only directory items can contain the target, so only they are
                            // checked for nesting.
                            var dir = item as BlobDirectory;
                            if (dir != null)
                            {
                                // don't allow paste into itself or a nested directory
                                for (var pdir = (BlobDirectory) currDir; pdir != null; pdir = pdir.Parent)
                                {
                                    // Walks from the target up through its parents. For example,
                                    // pasting directory a into a/b/c meets a on the way up and is
                                    // refused.
                                    if (pdir.Equals(dir))
                                    {
                                        VsMessageBox.Show(Resources.CannotPasteIntoSameOrNestedDirectory, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    // Reached only when every item passed the checks. rename is false, so each
                    // directory keeps its own name under the target.
                    SynchronizationContext.Current.Post(obj => CopyItems(blobItems, currDir, move, false), null);
                }
            }
        }

        /// <summary>
        /// Resolves the view rows to items and runs the delete job on them.
        /// </summary>
        public void DeleteItems(int[] items)
        {
            DeleteItems(GetItems(items));
        }

        /// <summary>
        /// Resolves the view rows to items and hands them to DownloadItems(object[], ...).
        /// </summary>
        public void DownloadItems(int[] items, string target, bool overwrite, Action<bool> callback)
        {
            DownloadItems(GetItems(items), target, overwrite, callback);
        }

        #region Drag & Drop support methods

        /// <summary>
        /// Flattens the paths into files, recursing into folders, and appends each file paired with
        /// its containing folder expressed relative to parentDirectory. The folder is null when
        /// parentDirectory is null. Returns false as soon as a nested call returns false or the
        /// cancel callback reports true. The callback is checked only after each folder has been
        /// walked, not after each file.
        /// </summary>
        private static bool DiscoverFiles(string[] items, List<KeyValuePair<string, FileSystemInfo>> files, string parentDirectory, Func<bool> cancelledCallback)
        {
            foreach (var item in items)
            {
                FileSystemInfo info = new FileInfo(item);
                // A path counts as a file only when its attributes read as a positive value
                // without the Directory flag. Every other path, including one whose attributes
                // read as zero or below, is walked as a folder.
                if ((int) (info.Attributes) > 0 && (info.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    // Key example: with parentDirectory C:\data and the file C:\data\photos\a.jpg,
                    // the key is the relative path of C:\data\photos from C:\data. UploadItems
                    // later groups files by this key for its folder notifications.
                    files.Add(new KeyValuePair<string, FileSystemInfo>(parentDirectory == null ? null : BlobHelper.GetRelativePath(Path.GetDirectoryName(info.FullName), parentDirectory), info));
                }
                else
                {
                    var directoryInfo = new DirectoryInfo(item);
                    
                    // The same parentDirectory is passed down, so every key stays relative to the
                    // top of the upload and not to the nested folder.
                    if (!DiscoverFiles(directoryInfo.GetFileSystemInfos().Select(info1 => info1.FullName).ToArray(), files, parentDirectory, cancelledCallback) ||
                        cancelledCallback())
                    {
                        return false;
                    }
                }
            }

            // An empty items array adds nothing and returns true.
            return true;
        }

        #endregion

        /// <summary>
        /// Copies, moves or renames blob items into target, which must be a Container or
        /// BlobDirectory. Directories are first expanded to their blobs. Each blob is then written
        /// under a name built from its source location, with overwrite prompts, an optional
        /// snapshot of the existing target, polling for copies between accounts, and deletion of
        /// the source when move is set. Folder notifications are sent whenever the run passes from
        /// one source directory's blobs to the next, and once at the end.
        /// </summary>
        public void CopyItems(IBlobItem[] items, object target, bool move, bool rename)
        {
            var form = new HourGlassForm();
            form.WorkCallback = (worker, e) =>
                                    {
                                        // The callback reaches the user only through form.Invoke,
                                        // which runs the dialogs on the form's thread.
                                        worker.ReportProgress(0, Resources.DiscoveringBlobs);

                                        // Conflict state shared across the whole loop. skip means
                                        // skip every later conflict, overwriteAll means overwrite
                                        // every later conflict, and snapshotOverwrite means
                                        // snapshot the existing target before writing it. All
                                        // three start cleared and only the overwrite dialog
                                        // changes them.
                                        var skip = false;
                                        var overwriteAll = false;
                                        var snapshotOverwrite = false;
                                        // Source directory of the blobs being processed; null for
                                        // single blobs and for container contents.
                                        BlobDirectory currDir = null;

                                        var blobs = new List<KeyValuePair<BlobDirectory, Blob>>();
                                        // DiscoverBlobs returns false when cancelled during
                                        // listing. The extra CancellationPending test catches a
                                        // cancel that arrives just after listing has finished.
                                        if (!DiscoverBlobs(items, blobs, () => worker.CancellationPending) || worker.CancellationPending)
                                        {
                                            return;
                                        }

                                        // The nested conditional picks one status text. Rename
                                        // implies move, so rename gives the renaming text, move
                                        // alone gives moving, and neither gives copying.
                                        worker.ReportProgress(0, move ? rename ? Resources.RenamingBlobs : Resources.MovingBlobs : Resources.CopyingBlobs);

                                        var i = 0;
                                        for (; i < blobs.Count; i++)
                                        {
                                            // Keys are compared by reference. DiscoverBlobs lists
                                            // all blobs of one directory together, so a change of
                                            // key means that directory is finished and its
                                            // notifications are due.
                                            if (!ReferenceEquals(currDir, blobs[i].Key))
                                            {
                                                if (currDir != null)
                                                {
                                                    // Announces the directory as created under target
                                                    // and, when moving, the source directory as changed,
                                                    // since its blobs are gone.
                                                    ChangeNotifyFolder(currDir, target, NotificationEvent.FolderCreated);
                                                    if (move)
                                                    {
                                                        ChangeNotifyFolder(currDir, null, NotificationEvent.FolderStructureChanged);
                                                    }
                                                }
                                                currDir = blobs[i].Key;
                                            }

                                            var blob = blobs[i].Value;
                                            // Chooses the base for the target name. For a blob
                                            // from a directory, copy and move measure from the
                                            // directory's parent, or its container at top level,
                                            // so the directory's own name is kept and the
                                            // directory is recreated under target. Rename measures
                                            // from the directory itself, so its blobs go straight
                                            // into the new directory that RenameItem passes as
                                            // target. Single blobs are measured from their own
                                            // parent.
                                            var relativeName = blob.GetRelativePath(currDir != null ? rename ? currDir : (object)currDir.Parent ?? currDir.Container : blob.Parent);

                                            // Placeholder blobs get no progress message, but they
                                            // still go through the copy below.
                                            if (!blob.IsPlaceHolder)
                                            {
                                                var msg = string.Format(CultureInfo.InvariantCulture, move ? rename ? Resources.RenamingBlob : Resources.MovingBlob : Resources.CopyingBlob, blob.AbsolutePath, relativeName);
                                                // Integer percentage by item count: for example, i =
                                                // 3 of 8 blobs reports 37.
                                                worker.ReportProgress(i * 100 / blobs.Count, msg);
                                            }

                                            try
                                            {
                                                // The target blob type follows the source, so page
                                                // blobs stay page blobs.
                                                var targetBlob = BlobHelper.GetTargetBlob(target, relativeName, blob.Properties.BlobType == BlobType.PageBlob);

                                                // The existence check and the prompt are skipped for
                                                // placeholder blobs and once overwriteAll has been
                                                // set.
                                                if (!(overwriteAll || blob.IsPlaceHolder) && targetBlob.Exists())
                                                {
                                                    var skipFile = false;

                                                    if (!skip)
                                                    {
                                                        if (i == 0)
                                                        {
                                                            Thread.Sleep(250);
                                                        }

                                                        // Dialog results map as follows. Cancel ends the
                                                        // whole job. Ignore skips this blob and clears
                                                        // snapshotting. OK overwrites, using the dialog's
                                                        // snapshot choice. ApplyToAll from Ignore or OK is
                                                        // carried forward through skip or overwriteAll.
                                                        bool cancel = false, applyToAll = false;
                                                        form.Invoke(
                                                            new MethodInvoker(
                                                                () =>
                                                                    {
                                                                        var controller = new OverwriteFileController(blob, targetBlob);
                                                                        switch (controller.ShowDialog(form))
                                                                        {
                                                                            case DialogResult.Cancel:
                                                                                cancel = true;
                                                                                break;
                                                                            case DialogResult.Ignore:
                                                                                skipFile = true;
                                                                                applyToAll = controller.Model.ApplyToAll;
                                                                                snapshotOverwrite = false;
                                                                                break;
                                                                            case DialogResult.OK:
                                                                                applyToAll = controller.Model.ApplyToAll;
                                                                                snapshotOverwrite = controller.Model.Snapshot;
                                                                                break;
                                                                        }
                                                                    }));
                                                        if (cancel)
                                                        {
                                                            return;
                                                        }
                                                        // Example: Ignore with ApplyToAll gives skip = true
                                                        // and overwriteAll = false, so every later conflict
                                                        // is skipped without a prompt. OK with ApplyToAll
                                                        // gives the reverse. Without ApplyToAll both stay
                                                        // false, and the next conflict prompts again.
                                                        skip = skipFile && applyToAll;
                                                        overwriteAll = !skipFile && applyToAll;
                                                    }

                                                    // A skipped blob is not copied, deleted or notified;
                                                    // the loop moves on unless a cancel is pending.
                                                    if (skipFile || skip)
                                                    {
                                                        if (worker.CancellationPending)
                                                        {
                                                            return;
                                                        }
                                                        continue;
                                                    }
                                                }

                                                // snapshotOverwrite keeps its value for later blobs
                                                // until the dialog changes it, so OK with ApplyToAll
                                                // snapshots every later overwrite as well.
                                                if (snapshotOverwrite && !blob.IsPlaceHolder)
                                                {
                                                    try
                                                    {
                                                        // A failed snapshot is ignored and the copy still
                                                        // goes ahead.
                                                        targetBlob.CreateSnapshot();
                                                    }
                                                    catch(Exception)
                                                    {

                                                    }
                                                }

                                                // A direct Copy is used within one account. Across
                                                // accounts the copy is started with ExtendedCopy and
                                                // then polled.
                                                if (targetBlob.Container.Account.Equals(blob.Container.Account))
                                                {
                                                    blob.Copy(targetBlob);
                                                }
                                                else
                                                {
                                                    // An empty id leaves nothing to wait for, so the
                                                    // polling loop is skipped.
                                                    string id = blob.ExtendedCopy(targetBlob);
                                                    if (!string.IsNullOrEmpty(id))
                                                    {
                                                        // Polls the target's properties every two seconds
                                                        // until the copy reports Success or Aborted, or
                                                        // GetProperties returns false.
                                                        while (targetBlob.GetProperties())
                                                        {
                                                            if (targetBlob.Properties.CopyStatus == CopyStatus.Failed)
                                                            {
                                                                // The service's failure text becomes an exception,
                                                                // which the catch below turns into the usual error
                                                                // prompt.
                                                                throw new ApplicationException(targetBlob.Properties.CopyStatusDescription);
                                                            }
                                                            if ((targetBlob.Properties.CopyStatus == CopyStatus.Success) ||
                                                                (targetBlob.Properties.CopyStatus == CopyStatus.Aborted))
                                                            {
                                                                break;
                                                            }
                                                            if (worker.CancellationPending)
                                                            {
                                                                // On cancel, the copy still running on the service
                                                                // is aborted before the job ends with e.Cancel set.
                                                                targetBlob.AbortExtendedCopy(id);
                                                                e.Cancel = true;
                                                                return;
                                                            }
                                                            Thread.Sleep(TimeSpan.FromSeconds(2));
                                                        }
                                                    }
                                                }

                                                // Notifications are sent for real blobs only, not
                                                // for placeholders.
                                                if (!blob.IsPlaceHolder)
                                                {
                                                    AzureChangeNotificationManager.ChangeNotify(NotificationEvent.BlobCopied, targetBlob);
                                                }

                                                // A move is a copy followed by deleting the source.
                                                // If the delete fails with a non-critical error,
                                                // that error is ignored, so the copy stays and the
                                                // source remains as well.
                                                if (move)
                                                {
                                                    try
                                                    {
                                                        blob.Delete();

                                                        if (!blob.IsPlaceHolder)
                                                        {
                                                            AzureChangeNotificationManager.ChangeNotify(NotificationEvent.BlobDeleted, blob);
                                                        }
                                                    }
                                                    catch (Exception exc)
                                                    {

                                                        if (exc.IsExceptionCritical())
                                                        {
                                                            throw;
                                                        }
                                                    }
                                                }
                                                
                                                // Cancellation is checked only after each blob is
                                                // fully handled.
                                                if (worker.CancellationPending)
                                                {
                                                    return;
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                // Critical exceptions end the job and reach
                                                // form.Error. Other failures are passed over
                                                // silently for placeholders, while for real blobs
                                                // the user is asked whether to go on.
                                                if (exc.IsExceptionCritical())
                                                {
                                                    throw;
                                                }

                                                if (!blob.IsPlaceHolder)
                                                {
                                                    var shouldContinue = true;
                                                    form.Invoke(
                                                        new MethodInvoker(
                                                            () =>
                                                                {
                                                                    var msg = string.Format(CultureInfo.InvariantCulture, move ? rename ? Resources.CannotRenameBlob : Resources.CannotMoveBlob : Resources.CannotCopyBlob, relativeName, exc.Message);
                                                                    // The Continue question and Yes/No/Cancel are
                                                                    // offered only while more blobs follow. For the last
                                                                    // blob an OK box is shown, and since OK is not Yes,
                                                                    // the job returns right after it.
                                                                    if (i < blobs.Count - 1)
                                                                    {
                                                                        msg += " " + Resources.Continue;
                                                                    }

                                                                    if (VsMessageBox.Show(msg, null, i < blobs.Count - 1 ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.OK, MessageBoxIcon.Hand) != DialogResult.Yes)
                                                                    {
                                                                        shouldContinue = false;
                                                                    }
                                                                }));
                                                    if (!shouldContinue)
                                                    {
                                                        return;
                                                    }
                                                }
                                            }
                                        }

                                        // Sends the notifications for the last directory, which
                                        // the key-change check inside the loop never reaches.
                                        if (currDir != null)
                                        {
                                            ChangeNotifyFolder(currDir, target, NotificationEvent.FolderCreated);
                                            if (move)
                                            {
                                                ChangeNotifyFolder(currDir, null, NotificationEvent.FolderStructureChanged);
                                            }
                                        }

                                        // Reached only when the loop ran to the end without a
                                        // return.
                                        worker.ReportProgress(100, Resources.Finishing);
                                    };

            form.Run(() =>
                        {
                            // The error is read before the form is disposed. Only an Abort result
                            // shows a message, so a cancel ends quietly.
                            var exc = (form.DialogResult == DialogResult.Abort ? form.Error : null);
                            form.Dispose();

                            if (exc != null)
                            {
                                VsMessageBox.Show(exc.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        });
        }

        /// <summary>
        /// Uploads local files and folders into target, which must be a Container or BlobDirectory.
        /// Paths are flattened by DiscoverFiles and sorted, and each file is written to a blob
        /// named by its path relative to the folder that holds the first item. asPageBlob picks the
        /// blob type, move deletes each local file after its upload, forceOverwrite suppresses
        /// conflict prompts, and compress gzips each file into a temporary file and marks the blob
        /// with gzip encoding.
        /// </summary>
        public void UploadItems(string[] items, object target, bool asPageBlob, bool move, bool forceOverwrite, bool compress)
        {
            var form = new HourGlassForm();
            form.WorkCallback = (worker, e) =>
                                    {
                                        worker.ReportProgress(0, Resources.DiscoveringFiles);

                                        var skip = false;
                                        // forceOverwrite seeds overwriteAll, so the existence
                                        // check and prompts are skipped from the start.
                                        var overwriteAll = forceOverwrite;
                                        var snapshotOverwrite = false;
                                        // Relative folder of the previous file. A change of value
                                        // sends a FolderCreated notification for the folder just
                                        // finished.
                                        string prevParent = null;

                                        var files = new List<KeyValuePair<string, FileSystemInfo>>();
                                        // Trailing separators are trimmed first, so a folder path
                                        // yields its parent. For example, C:\data\photos\ becomes
                                        // C:\data\photos, the base becomes C:\data, and the
                                        // uploaded names start with photos. Every item's relative
                                        // path is computed against this one base.
                                        var parentDirectory = Path.GetDirectoryName(items[0].TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

                                        if (!DiscoverFiles(items, files, parentDirectory, () => worker.CancellationPending) ||
                                            worker.CancellationPending)
                                        {
                                            return;
                                        }

                                        // order by length so that parent directory entries come before the child files
                                        files = files.OrderBy(x => x.Key.Length).ToList();

                                        // Sorting is done by this point; upload progress starts at
                                        // zero.
                                        worker.ReportProgress(0, Resources.UploadingFiles);

                                        var bytesSoFar = 0L;
                                        // Sum of the file sizes, used as the progress base.
                                        // DiscoverFiles adds only FileInfo entries, so every entry
                                        // counts.
                                        var totalBytes = files.Select(fi => fi.Value).OfType<FileInfo>().Sum(fi => fi.Length);

                                        for (var i = 0; i < files.Count; i++)
                                        {
                                            // Folder keys are compared ignoring case, so two paths
                                            // that differ only in letter case count as the same
                                            // folder.
                                            if (!string.Equals(prevParent, files[i].Key, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                // A null or empty key sends no folder notification.
                                                if (!String.IsNullOrEmpty(prevParent))
                                                {
                                                    ChangeNotifyFolder(prevParent, target, NotificationEvent.FolderCreated); // broadcast changes                                                                
                                                }

                                                prevParent = files[i].Key;
                                            }

                                            // Every entry is a FileInfo, because DiscoverFiles
                                            // adds only files.
                                            var fileInfo = (FileInfo)files[i].Value;
                                            // The blob name is the file's path relative to the
                                            // base, passed through FileNameToBlobName. For
                                            // example, C:\data\photos\a.jpg under C:\data gives
                                            // the relative name photos\a.jpg.
                                            var relativeName = BlobHelper.GetRelativePath(fileInfo.FullName, parentDirectory);
                                            var targetBlob = BlobHelper.GetTargetBlob(target, BlobHelper.FileNameToBlobName(relativeName), asPageBlob);

                                            // The guard avoids dividing by zero when every file is
                                            // empty.
                                            if(totalBytes>0)
                                                worker.ReportProgress((int)(bytesSoFar * 100.0 / totalBytes), string.Format(CultureInfo.InvariantCulture, Resources.UploadingFile, relativeName, targetBlob.AbsolutePath));

                                            try
                                            {
                                                // Conflicts are handled as in CopyItems, but here
                                                // the placeholder test is made on the target blob.
                                                if (!(overwriteAll || targetBlob.IsPlaceHolder) && targetBlob.Exists())
                                                {
                                                    var skipFile = false;

                                                    if (!skip)
                                                    {
                                                        var explicitDownload = i == 0;

                                                        if (explicitDownload)
                                                        {
                                                            Thread.Sleep(250);
                                                        }

                                                        bool cancel = false, applyToAll = false;
                                                        form.Invoke(
                                                            new MethodInvoker(
                                                                () =>
                                                                    {
                                                                        // The dialog compares the local file with the
                                                                        // existing blob; its results map to cancel, skip and
                                                                        // overwrite just as in CopyItems.
                                                                        var controller = new OverwriteFileController(fileInfo, targetBlob);
                                                                        switch (controller.ShowDialog(form))
                                                                        {
                                                                            case DialogResult.Cancel:
                                                                                cancel = true;
                                                                                break;
                                                                            case DialogResult.Ignore:
                                                                                skipFile = true;
                                                                                applyToAll = controller.Model.ApplyToAll;
                                                                                snapshotOverwrite = false;
                                                                                break;
                                                                            case DialogResult.OK:
                                                                                applyToAll = controller.Model.ApplyToAll;
                                                                                snapshotOverwrite = controller.Model.Snapshot;
                                                                                break;
                                                                        }
                                                                    }));
                                                        if (cancel)
                                                        {
                                                            return;
                                                        }
                                                        skip = skipFile && applyToAll;
                                                        overwriteAll = !skipFile && applyToAll;
                                                    }

                                                    if (skipFile || skip)
                                                    {
                                                        // A skipped file still adds its size, so the
                                                        // progress bar keeps pace with the total.
                                                        bytesSoFar += fileInfo.Length;
                                                        if (worker.CancellationPending)
                                                        {
                                                            return;
                                                        }
                                                        continue;
                                                    }
                                                }

                                                // Blob metadata is set before the upload: the
                                                // last-modified time comes from the file, and the
                                                // content type from the file name via
                                                // ContentTypeManager.
                                                targetBlob.Properties.LastModifiedUtc = fileInfo.LastWriteTimeUtc;
                                                targetBlob.Properties.ContentType = ContentTypeManager.GetContentType(fileInfo.Name);

                                                // With compress, the upload reads a fresh temporary
                                                // file instead of the source file.
                                                var tempFilePath = compress ? Path.GetTempFileName() : fileInfo.FullName;

                                                // This stream stays open, with read sharing, for the
                                                // whole upload. With compress it is also the gzip
                                                // output.
                                                var fs = new FileStream(tempFilePath, FileMode.Open, compress ? FileAccess.ReadWrite : FileAccess.Read, FileShare.Read);
                                                if (compress && !targetBlob.IsPlaceHolder)
                                                {
                                                    // The encoding is set only when the data really is
                                                    // gzip, which is never the case for a placeholder
                                                    // target.
                                                    targetBlob.Properties.ContentEncoding = "gzip";
                                                    using (var fs2 = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                                                    using (var gzs = new GZipStream(fs, CompressionMode.Compress, true))
                                                    {
                                                        fs2.CopyTo(gzs);
                                                        gzs.Flush();
                                                    }
                                                    // The GZipStream was created with leaveOpen, so fs
                                                    // is still open after the GZipStream is disposed. fs
                                                    // is rewound, and its length is now the compressed
                                                    // size.
                                                    fs.Position = 0;
                                                    if (totalBytes > 0)
                                                    {
                                                        // Replaces this file's original size with its
                                                        // compressed size in the total. For example, a total
                                                        // of 100 with a 40-byte file compressed to 10
                                                        // becomes 70, which matches the compressed bytes
                                                        // counted during the upload.
                                                        totalBytes = totalBytes - fileInfo.Length + fs.Length;
                                                    }
                                                }

                                                try
                                                {
                                                    // snapshotOverwrite carries over from earlier
                                                    // prompts just as in CopyItems; snapshot failures
                                                    // are ignored.
                                                    if (snapshotOverwrite)
                                                    {
                                                        try
                                                        {
                                                            targetBlob.CreateSnapshot();
                                                        }
                                                        catch (Exception)
                                                        {

                                                        }
                                                    }
                                                    // Put reads the file by path. The callback turns the
                                                    // completed byte count into an overall percentage
                                                    // and returns CancellationPending to Put.
                                                    targetBlob.Put(tempFilePath, false, completed =>
                                                                                            {
                                                                                                if (totalBytes > 0)
                                                                                                {
                                                                                                    worker.ReportProgress((int)((bytesSoFar + completed) * 100.0 / totalBytes));
                                                                                                }
                                                                                                return worker.CancellationPending;
                                                                                            });
                                                }
                                                finally
                                                {
                                                    // Always runs, even when Put throws: the stream is
                                                    // closed and any temporary gzip file is deleted,
                                                    // with delete errors ignored.
                                                    fs.Close();
                                                    if (compress)
                                                    {
                                                        try
                                                        {
                                                            File.Delete(tempFilePath);
                                                        }
                                                        catch
                                                        {

                                                        }
                                                    }
                                                }

                                                if (move)
                                                {
                                                    // The local file is removed only after its blob was
                                                    // written without an exception.
                                                    ShellFileOperationHelper.DeleteFiles(default(HandleRef), new[] { fileInfo.FullName }, true, true);
                                                }

                                                if (!targetBlob.IsPlaceHolder)
                                                {
                                                    AzureChangeNotificationManager.ChangeNotify(NotificationEvent.BlobCopied, targetBlob);
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                // Critical exceptions end the job and are shown from
                                                // form.Error by the completion callback.
                                                if (exc.IsExceptionCritical())
                                                {
                                                    throw;
                                                }

                                                // A BlobAlreadyExists error ends the whole upload
                                                // without a prompt.
                                                var wae = exc as AzureClientException;
                                                if (wae != null && wae.GetErrorCode() == AzureErrorCode.BlobAlreadyExists)
                                                {
                                                    return;
                                                }

                                                // Other failures ask whether to continue. The
                                                // Continue text is added only when more files
                                                // follow, but Yes/No/Cancel is always offered, and
                                                // any answer except Yes ends the job.
                                                var shouldContinue = true;
                                                form.Invoke(
                                                    new MethodInvoker(
                                                        () =>
                                                            {
                                                                string msg =
                                                                    string.Format(CultureInfo.InvariantCulture,
                                                                                  Resources.CannotUploadFile,
                                                                                  relativeName,
                                                                                  exc.Message);
                                                                if (i < files.Count - 1)
                                                                {
                                                                    msg += " " + Resources.Continue;
                                                                }

                                                                if (VsMessageBox.Show(
                                                                        msg, null,
                                                                        MessageBoxButtons.YesNoCancel,
                                                                        MessageBoxIcon.Hand) != DialogResult.Yes)
                                                                {
                                                                    shouldContinue = false;
                                                                }
                                                            }));

                                                if (!shouldContinue)
                                                {
                                                    return;
                                                }
                                            }

                                            // Counted after a success and after an error the user
                                            // chose to pass over. The blob's reported length is
                                            // used, so compressed files add their compressed size,
                                            // which matches the adjusted total.
                                            bytesSoFar += targetBlob.Properties.Length;
                                        }

                                        // Sends the notification for the last folder, which the
                                        // loop leaves pending.
                                        if (!String.IsNullOrEmpty(prevParent))
                                        {
                                            ChangeNotifyFolder(prevParent, target, NotificationEvent.FolderCreated); // broadcast changes        
                                        }
                                        worker.ReportProgress(100, Resources.Finishing);
                                    };

            form.Run(() =>
                        {
                            // As in CopyItems: the error is read before disposing, and only an
                            // Abort result shows it.
                            var exc = (form.DialogResult == DialogResult.Abort ? form.Error : null);
                            form.Dispose();

                            if (exc != null)
                            {
                                VsMessageBox.Show(exc.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        });
        }

        #region AzureChangeNotificationManager

        /// <summary>
        /// Raises one change event for a folder. FolderStructureChanged and FolderDeleted pass
        /// value through unchanged and ignore target; any other event does nothing. FolderCreated
        /// builds the created directory under target and announces it, as shown below.
        /// </summary>
        private static void ChangeNotifyFolder(object value, object target, NotificationEvent @event)
        {
            switch (@event)
            {
                case NotificationEvent.FolderStructureChanged:
                    AzureChangeNotificationManager.ChangeNotify(NotificationEvent.FolderStructureChanged, value);
                    break;
                case NotificationEvent.FolderCreated:
                    // value is either a BlobDirectory, whose Name counts as one step, or a
                    // relative path string split on both separator characters. For example,
                    // photos\2020 gives the two steps photos and 2020.
                    var items = value is BlobDirectory ?
                                    new[] { ((BlobDirectory)value).Name } :
                                    ((string)value).Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.None);
                    foreach (var item in items)
                    {
                        // target is walked down one GetDirectoryReference per step, so a container
                        // target with photos\2020 ends at the 2020 directory below photos. target
                        // must be a Container or a BlobDirectory, or the cast fails.
                        target = target is Container ? ((Container)target).GetDirectoryReference(item) : ((BlobDirectory)target).GetDirectoryReference(item);
                    }
                    AzureChangeNotificationManager.ChangeNotify(NotificationEvent.FolderCreated, target);
                    break;
                case NotificationEvent.FolderDeleted:
                    AzureChangeNotificationManager.ChangeNotify(NotificationEvent.FolderDeleted, value);
                    break;
            }
        }

        #endregion

        #region Download methods

        /// <summary>
        /// Tells whether path resolves to a location below baseDirectory. Both paths are made
        /// absolute, so .. segments are resolved, and the base gets a trailing separator so that
        /// C:\out does not match C:\output\a.txt. The comparison ignores case, an empty base means
        /// the current directory, and a path equal to the base itself returns false.
        /// </summary>
        private static bool IsWithinDirectory(string path, string baseDirectory)
        {
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Expands items into a blob list, pairing each blob with a source directory. A Blob is
        /// added as it is; a Container or BlobDirectory is listed through
        /// ListBlobsHierarchy(false). The key is null except for blobs found under a BlobDirectory
        /// item, which carry that directory, and CopyItems and DeleteItems group their folder
        /// notifications by it. Items of any other type fail the cast to BlobDirectory.
        /// </summary>
        private static bool DiscoverBlobs(object[] items, List<KeyValuePair<BlobDirectory, Blob>> blobs, Func<bool> cancelledCallback)
        {
            foreach (var item in items)
            {
                if (item is Blob)
                {
                    blobs.Add(new KeyValuePair<BlobDirectory, Blob>(null, (Blob)item));
                }
                else if (item is Container)
                {
                    foreach (var blob in ((Container)item).ListBlobsHierarchy(false))
                    {
                        blobs.Add(new KeyValuePair<BlobDirectory, Blob>(null, (Blob)blob));
                        // For a container, cancellation is checked after each blob.
                        if (cancelledCallback())
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    foreach (var blob in ((BlobDirectory)item).ListBlobsHierarchy(false))
                    {
                        blobs.Add(new KeyValuePair<BlobDirectory, Blob>((BlobDirectory)item, (Blob)blob));
                    }
                    // For a directory, cancellation is checked only once its whole listing has
                    // been added.
                    if (cancelledCallback())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Downloads blobs and directories into targetPath, rebuilding each blob's path relative to
        /// Model.CurrentDirectory. Existing files bring up the overwrite dialog unless overwrite is
        /// set. callback receives true only when the progress form ends with OK; cancels and
        /// failures pass false.
        /// </summary>
        public void DownloadItems(object[] items, string targetPath, bool overwrite, Action<bool> callback)
        {
            var form = new HourGlassForm();
            form.WorkCallback = (worker, e) =>
                                    {
                                        worker.ReportProgress(0, Resources.DiscoveringBlobs);

                                        // Every early exit in this job sets e.Cancel.
                                        if (worker.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            return;
                                        }

                                        var skip = false;
                                        var overwriteAll = overwrite;

                                        var blobs = new List<KeyValuePair<BlobDirectory, Blob>>();
                                        if (!DiscoverBlobs(items, blobs, () => worker.CancellationPending) || worker.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            return;
                                        }
                                        
                                        worker.ReportProgress(0, Resources.DownloadingBlobs);

                                        var bytesSoFar = 0L;
                                        // Total of all blob lengths, placeholders included, used
                                        // as the progress base.
                                        var totalBytes = blobs.Select(b=>b.Value).Sum(b => b.Properties.Length);

                                        for (var i = 0; i < blobs.Count; i++)
                                        {
                                            var blob = blobs[i].Value;
                                            // The path is taken relative to the directory shown in
                                            // the view, so the folder structure below that
                                            // directory is recreated under targetPath.
                                            var relativeName = blob.GetRelativePath(Model.CurrentDirectory);
                                            var targetFileName = Path.Combine(targetPath, BlobHelper.BlobNameToFileName(relativeName));

                                            if (!blob.IsPlaceHolder)
                                            {
                                                var msg = string.Format(CultureInfo.InvariantCulture, Resources.DownloadingBlob, relativeName);
                                                if (totalBytes > 0)
                                                {
                                                    worker.ReportProgress((int)(bytesSoFar * 100.0 / totalBytes), msg);
                                                }
                                            }

                                            try
                                            {
                                                // The combined path must stay under targetPath. A
                                                // blob name whose .. steps climb out of it raises an
                                                // IOException, which the catch below reports like
                                                // any other failed blob.
                                                if (!IsWithinDirectory(targetFileName, targetPath))
                                                {
                                                    throw new IOException(string.Format(CultureInfo.InvariantCulture, "The blob name '{0}' resolves to a path outside of the target folder.", relativeName));
                                                }

                                                // Parent folders are created for placeholders too,
                                                // so empty directories appear on disk. Placeholders
                                                // write no file.
                                                Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));

                                                if (!blob.IsPlaceHolder)
                                                {
                                                    var fileInfo = new FileInfo(targetFileName);

                                                    // Conflicts are handled as in CopyItems, but the
                                                    // dialog offers no snapshot choice here.
                                                    if (!(overwriteAll || blob.IsPlaceHolder) && fileInfo.Exists)
                                                    {
                                                        var skipFile = false;

                                                        if (!skip)
                                                        {
                                                            var explicitDownload = i == 0;

                                                            if (explicitDownload)
                                                            {
                                                                Thread.Sleep(250);
                                                            }

                                                            bool cancel = false, applyToAll = false;
                                                            form.Invoke(
                                                                new MethodInvoker(
                                                                    () =>
                                                                        {
                                                                            var controller = new OverwriteFileController(blob, fileInfo);
                                                                            switch (controller.ShowDialog(form))
                                                                            {
                                                                                case DialogResult.Cancel:
                                                                                    cancel = true;
                                                                                    break;
                                                                                case DialogResult.Ignore:
                                                                                    skipFile = true;
                                                                                    applyToAll = controller.Model.ApplyToAll;
                                                                                    break;
                                                                                case DialogResult.OK:
                                                                                    applyToAll = controller.Model.ApplyToAll;
                                                                                    break;
                                                                            }
                                                                        }));

                                                            if (cancel)
                                                            {
                                                                e.Cancel = true;
                                                                return;
                                                            }

                                                            skip = skipFile && applyToAll;
                                                            overwriteAll = !skipFile && applyToAll;
                                                        }

                                                        if (skipFile || skip)
                                                        {
                                                            // A skipped file still adds its size, so the
                                                            // progress bar keeps pace with the total.
                                                            bytesSoFar += blob.Properties.Length;
                                                            if (worker.CancellationPending)
                                                            {
                                                                e.Cancel = true;
                                                                return;
                                                            }
                                                            continue;
                                                        }
                                                    }

                                                    try
                                                    {
                                                        // FileMode.Create truncates any existing file. Get
                                                        // streams the blob into it, and the callback reports
                                                        // overall progress and returns CancellationPending.
                                                        using (var fs = new FileStream(targetFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete))
                                                            blob.Get(fs, completed =>
                                                                             {
                                                                                 if (totalBytes > 0)
                                                                                 {
                                                                                     worker.ReportProgress((int)((bytesSoFar + completed) * 100.0 / totalBytes));
                                                                                 }
                                                                                 return worker.CancellationPending;
                                                                             });
                                                    }
                                                    catch (Exception)
                                                    {
                                                        try
                                                        {
                                                            // On any failure the partly written file is removed,
                                                            // with delete errors ignored, and the exception goes
                                                            // on to the outer catch.
                                                            File.Delete(targetFileName);
                                                        }
                                                        catch
                                                        {

                                                        }
                                                        throw;
                                                    }
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                if (exc.IsExceptionCritical())
                                                {
                                                    throw;
                                                }

                                                var wae = exc as AzureClientException;
                                                // A BlobAlreadyExists error cancels the whole
                                                // download without a prompt.
                                                if (wae != null && wae.GetErrorCode() == AzureErrorCode.BlobAlreadyExists)
                                                {
                                                    e.Cancel = true;
                                                    return;
                                                }

                                                // Other failures ask whether to continue, always
                                                // with Yes/No/Cancel; any answer except Yes cancels
                                                // the job.
                                                var shouldContinue = true;
                                                form.Invoke(
                                                    new MethodInvoker(
                                                        () =>
                                                            {
                                                                string msg =
                                                                    string.Format(CultureInfo.InvariantCulture, Resources.CannotDownloadBlob, relativeName, exc.Message);
                                                                if (i < blobs.Count - 1)
                                                                {
                                                                    msg += " " + Resources.Continue;
                                                                }

                                                                if (VsMessageBox.Show(
                                                                        msg, null,
                                                                        MessageBoxButtons.YesNoCancel,
                                                                        MessageBoxIcon.Hand) != DialogResult.Yes)
                                                                {
                                                                    shouldContinue = false;
                                                                }
                                                            }));

                                                if (!shouldContinue)
                                                {
                                                    e.Cancel = true;
                                                    return;
                                                }
                                            }
                                            // Reached after a download or after an error the user
                                            // passed over; skipped files were already counted
                                            // above.
                                            bytesSoFar += blob.Properties.Length;
                                        }

                                        worker.ReportProgress(100, Resources.Finishing);
                                    };

            form.Run(() =>
                        {
                            var result = false;
                            // callback gets true only for an OK result.
                            if (form.DialogResult == DialogResult.OK)
                            {
                                result = true;
                            }
                            else if (form.DialogResult == DialogResult.Abort && form.Error != null)
                            {                               
                                // An Abort with an error shows the inner exception's message when
                                // there is one, otherwise the error's own message.
                                VsMessageBox.Show((form.Error.InnerException ?? form.Error).Message, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }

                            if (callback != null)
                            {
                                callback(result);
                            }
                        });
        }

        #endregion

        #region Delete methods

        /// <summary>
        /// Deletes the blobs of the given items, expanding directories first. A
        /// FolderStructureChanged event is sent for each source directory once its blobs are done,
        /// and every deleted blob, placeholders included, raises BlobDeleted.
        /// </summary>
        public void DeleteItems(IBlobItem[] items)
        {
            var form = new HourGlassForm();
            form.WorkCallback = (worker, e) =>
                                    {
                                        worker.ReportProgress(0, Resources.DiscoveringBlobs);

                                        var blobs = new List<KeyValuePair<BlobDirectory, Blob>>();
                                        if (!DiscoverBlobs(items, blobs, () => worker.CancellationPending) || worker.CancellationPending)
                                        {
                                            return;
                                        }

                                        worker.ReportProgress(0, Resources.DeletingBlobs);
                                        BlobDirectory prevDir = null;

                                        for (var i = 0; i < blobs.Count; i++)
                                        {
                                            // Keys are compared by reference, as in CopyItems, so
                                            // a change of key closes off the previous directory's
                                            // blobs.
                                            if (!ReferenceEquals(prevDir, blobs[i].Key))
                                            {
                                                if (prevDir != null)
                                                {
                                                    ChangeNotifyFolder(prevDir, null, NotificationEvent.FolderStructureChanged);
                                                }
                                                prevDir = blobs[i].Key;
                                            }

                                            var blob = blobs[i].Value;

                                            // Cancellation is checked before each delete rather
                                            // than after it.
                                            if (worker.CancellationPending)
                                            {
                                                return;
                                            }

                                            if (!blob.IsPlaceHolder)
                                            {
                                                // Progress by item count: for example, 5 of 20
                                                // reports 25.
                                                worker.ReportProgress(i * 100 / blobs.Count, string.Format(CultureInfo.InvariantCulture, Resources.DeletingBlob, blob.AbsolutePath));
                                            }

                                            try
                                            {
                                                blob.Delete();
                                                AzureChangeNotificationManager.ChangeNotify(NotificationEvent.BlobDeleted, blob);
                                            }
                                            catch (Exception exc)
                                            {
                                                if (exc.IsExceptionCritical())
                                                {
                                                    throw;
                                                }

                                                // Failures ask whether to continue, with
                                                // Yes/No/Cancel each time. Any answer except Yes
                                                // ends the job before the final folder notification.
                                                var shouldContinue = true;
                                                form.Invoke(
                                                    new MethodInvoker(
                                                        () =>
                                                            {
                                                                string msg = 
                                                                    string.Format(CultureInfo.InvariantCulture, Resources.CannotDeleteBlob, blob.AbsolutePath, exc.Message);
                                                                if (i < blobs.Count - 1)
                                                                {
                                                                    msg += " " + Resources.Continue;
                                                                }

                                                                if (VsMessageBox.Show(
                                                                        msg, null, 
                                                                        MessageBoxButtons.YesNoCancel, 
                                                                        MessageBoxIcon.Hand) != DialogResult.Yes)
                                                                {
                                                                    shouldContinue = false;
                                                                }
                                                            }));
                                                if (!shouldContinue)
                                                {
                                                    return;
                                                }
                                            }
                                        }

                                        // Sends the notification for the last directory, which the
                                        // loop leaves pending.
                                        if (prevDir != null)
                                        {
                                            ChangeNotifyFolder(prevDir, null, NotificationEvent.FolderStructureChanged);
                                        }
                                        worker.ReportProgress(100, Resources.Finishing);
                                    };

            form.Run(() =>
                        {
                            var exc = (form.DialogResult == DialogResult.Abort ? form.Error : null);
                            form.Dispose();

                            if (exc != null)
                            {
                                VsMessageBox.Show(exc.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        });

        }


        #endregion

        /// <summary>
        /// Carries out a drop onto target: dropped shell files are uploaded, and dropped blob items
        /// are copied or moved. Both jobs are posted, so the drop handler returns before the
        /// progress form opens.
        /// </summary>
        public void DoDrop(object target, IDataObject data, DragDropEffects effect)
        {
            // The effect chosen by GetDragDropEffectsForTarget(object, IDataObject, int) decides
            // between move and copy.
            var move = (effect & DragDropEffects.Move) == DragDropEffects.Move;

            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                var items = data.GetData(DataFormats.FileDrop) as string[];
                var compressed = false;

                // Holding Alt at drop time opens the upload options. Cancelling the options drops
                // nothing; otherwise only their Compress choice is used.
                if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt)
                {
                    using (var form = new UploadOptionsForm())
                    {
                        if (DialogHelper.ShowDialog(form) == DialogResult.Cancel)
                        {
                            return;
                        }

                        compressed = form.Controller.Model.Compress;
                    }
                }

                // Uploads as block blobs without forced overwrite, the same as a shell paste
                // except for compression.
                SynchronizationContext.Current.Post(obj => UploadItems(items, target, false, move, false, compressed), null);
            }
            else
            {
                // Blob items are read here as an IBlobItem[] object, not as the serialized string
                // that ClipPaste reads. An absent or empty array does nothing.
                var blobItems = data.GetData(typeof(IBlobItem[])) as IBlobItem[];
                if (blobItems != null && blobItems.Length > 0)
                {
                    SynchronizationContext.Current.Post(obj => CopyItems(blobItems, target, move, false), null);
                }
            }
        }

        /// <summary>
        /// Decides which effect is allowed while dragging over target. Shell files are allowed,
        /// except folders dropped onto the root container. Blob items are refused when the list is
        /// empty, comes from another account, puts directories onto the root container, already
        /// lies in target, or drops a directory onto itself or its subtree. An allowed drop is
        /// Copy, or Move when keyState has bit value 4 set.
        /// </summary>
        public DragDropEffects GetDragDropEffectsForTarget(object target, IDataObject data, int keyState)
        {
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                // we don't allow directories to be uploaded to the root container
                if (target is Container && ((Container)target).IsRoot)
                {
                    var items = data.GetData(DataFormats.FileDrop) as string[];
                    if (items != null)
                    {
                        // A path counts as a folder when its attributes are nonzero and carry the
                        // Directory flag.
                        if (items.Select(it => new FileInfo(it)).Any(fi => (int)fi.Attributes != 0 && (fi.Attributes & FileAttributes.Directory) == FileAttributes.Directory))
                        {
                            return DragDropEffects.None;
                        }
                    }
                }

                // Bit value 4 of keyState switches the result from Copy to Move.
                if ((keyState & 4) != 4)
                {
                    return DragDropEffects.Copy;
                }
                return DragDropEffects.Move;
            }
            if (data.GetDataPresent(typeof(IBlobItem[])))
            {
                var items = data.GetData(typeof(IBlobItem[])) as IBlobItem[];
                if (items.Length == 0)
                {
                    return DragDropEffects.None;
                }

                // Only the first item's account is compared with the target's.
                if (!items[0].Container.Account.Equals(target is Container ? ((Container)target).Account : ((BlobDirectory)target).Container.Account))
                {
                    // does not allow dragging across different accounts
                    return DragDropEffects.None;
                }

                if (target is Container && ((Container)target).IsRoot && items.OfType<BlobDirectory>().Any())
                {
                    // does not allow dragging root container directories, because that would be same as renaming the directories
                    return DragDropEffects.None;
                }

                if (target is Container)
                {
                    // For a container target, only the first item is checked for already lying at
                    // the container's top level.
                    if (items[0].Parent == null && target.Equals(items[0].Container))
                    {
                        // don't allow same location drag
                        return DragDropEffects.None;
                    }
                }
                else
                {
                    var dir = (BlobDirectory)target;
                    foreach (var item in items)
                    {
                        // don't allow same location drag
                        if (item.Parent != null && item.Parent.Equals(dir))
                        {
                            // Any one item already directly in the target directory refuses the
                            // whole drop.
                            return DragDropEffects.None;
                        }

                        if (item is BlobDirectory)
                        {
                            // don't allow dragging onto itself
                            for (var pdir = dir; pdir != null; pdir = pdir.Parent)
                            {
                                // Example: dragging directory a onto a/b/c climbs through c, b and
                                // a, and is refused at a.
                                if (item.Equals(pdir))
                                {
                                    return DragDropEffects.None;
                                }
                            }
                        }
                    }
                }

                if ((keyState & 4) != 4)
                {
                    return DragDropEffects.Copy;
                }
                return DragDropEffects.Move;
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// The node's Tag must be a BlobDirectory, so tree nodes rename directories only.
        /// </summary>
        public void RenameNode(TreeNode node, string newName)
        {
            RenameItem((BlobDirectory)node.Tag, newName);
        }

        /// <summary>
        /// Renames a directory by moving all its blobs into a sibling directory named newName.
        /// Renames a blob by copying it to a sibling blob of the same type and then deleting the
        /// original.
        /// </summary>
        private void RenameItem(IBlobItem item, string newName)
        {
            if (item is BlobDirectory directory)
            {
                // The new directory sits beside the old one: under the same parent, or at the
                // container's top level when there is no parent.
                var newDir = (directory.Parent == null ? directory.Container.GetDirectoryReference(newName) : directory.Parent.GetDirectoryReference(newName));

                // FolderDeleted is raised for the new directory reference before the move begins.
                ChangeNotifyFolder(newDir, null, NotificationEvent.FolderDeleted);

                // rename = true makes CopyItems measure names from the directory itself, so its
                // blobs land directly in newDir.
                CopyItems(new[] { item }, newDir, true, true); // renaming a directory is a move of its blobs
            }
            else
            {
                var blob = (Blob)item;
                // Same parent and blob type as the original, so only the final name changes.
                var newBlob = (blob.Parent == null ? blob.Container.GetBlobReference(blob.Properties.BlobType, newName) : blob.Parent.GetBlobReference(blob.Properties.BlobType, newName));

                var form = new HourGlassForm();
                form.WorkCallback = (worker, e) =>
                {
                    // The single step is reported at 100 percent.
                    worker.ReportProgress(100, string.Format(CultureInfo.CurrentCulture, Resources.RenamingBlob, blob.GetRelativePath((object)blob.Parent ?? blob.Container), newName));

                    // The copy runs first and the delete only after it has returned, so a failed
                    // copy leaves the original in place. Any exception ends the job and is shown
                    // from form.Error.
                    blob.Copy(newBlob);
                    AzureChangeNotificationManager.ChangeNotify(NotificationEvent.BlobCopied, newBlob);
                    blob.Delete();
                    AzureChangeNotificationManager.ChangeNotify(NotificationEvent.BlobDeleted, blob);
                };

                form.Run(() =>
                {
                    var exc = (form.DialogResult == DialogResult.Abort ? form.Error : null);
                    form.Dispose();

                    if (exc != null)
                    {
                        VsMessageBox.Show(exc.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                });
            }
        }

        /// <summary>
        /// Renames the row at index in CurrentItems; an out-of-range index throws.
        /// </summary>
        public void RenameItem(int index, string newName)
        {
            RenameItem(Model.CurrentItems[index], newName);
        }

        /// <summary>
        /// Removes item from the virtual list. Returns false when the item is not in CurrentItems
        /// or the view is already empty.
        /// </summary>
        public bool RemoveItem(ListView view, IBlobItem item)
        {
            int idx = Model.CurrentItems.IndexOf(item);
            if (idx < 0 || view.VirtualListSize <= 0) 
                return false;
            
            // The native row delete comes before VirtualListSize shrinks and the model entry is
            // removed, so view and list keep the same length and indices.
            NativeHelper.DeleteItem(view, idx);
            view.VirtualListSize--;
            Model.CurrentItems.RemoveAt(idx);
            Model.ClearCachedItem();
            return true;
        }

        /// <summary>
        /// Replaces item in place with newItem, or keeps item when newItem is null, and returns its
        /// index. When item is not in CurrentItems, item is appended through AddItem and its new
        /// index returned.
        /// </summary>
        public int UpdateItem(ListView view, IBlobItem item, IBlobItem newItem)
        {
            int idx = Model.CurrentItems.IndexOf(item);
            if (idx < 0)
            {
                return AddItem(view, item);
            }

            // The old item's Tag is cleared before the entry is replaced.
            item.Tag = null;

            Model.CurrentItems[idx] = (newItem ?? item);
            Model.ClearCachedItem();
            return idx;
        }

        /// <summary>
        /// Appends the item and grows the virtual list by one, returning the new row's index. For
        /// example, with 5 rows before the call, the new row gets index 5.
        /// </summary>
        public int AddItem(ListView view, IBlobItem item)
        {
            Model.CurrentItems.Add(item);
            view.VirtualListSize++;
            return view.VirtualListSize - 1;
        }

        /// <summary>
        /// Both navigation checks read the history journal directly.
        /// </summary>
        public bool CanGoBack()
        {
            return Model.HistoryJournal.CanBack;
        }

        public bool CanGoForward()
        {
            return Model.HistoryJournal.CanForward;
        }

        /// <summary>
        /// Steps one entry back in the journal and returns the node stored there.
        /// </summary>
        public TreeNode GoBack()
        {
            return  Model.HistoryJournal.Back(1);
            
        }

        /// <summary>
        /// Steps one entry forward in the journal and returns the node stored there.
        /// </summary>
        public TreeNode GoForward()
        {
            return Model.HistoryJournal.Forward(1);
        }
    }
}
