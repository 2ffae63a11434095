/*
 * Runs the Azure Files side of transfers, drag and drop, property dialogs and item lookup for the
 * storage manager. Uploads and downloads each show a progress dialog on the calling thread and run
 * the copy work on the thread pool. A shared cancellation source lets a cancelled run end quietly,
 * while any other failure is shown in an error box over the dialog. Drag and drop goes through
 * three steps: Drag builds the outgoing data formats, GetDragDropEffects decides whether a drop is
 * allowed, and DropAsync sends the accepted data to copy/move or upload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.NativeInterfaces;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AzureFiles {
  public partial class StorageManager : IStorageManager {
    /// <summary>
    /// Reads the first path for the dialog's source folder, so items must not be empty. The event
    /// exists only for synchronous uploads and is handed to the worker, which signals it when it
    /// finishes.
    /// </summary>
    public async Task UploadAsync(HandleRef owner, String[] items, ICloudItem target, UploadBehavior behavior, Object state) {
      Boolean compress = behavior.HasFlag(UploadBehavior.Compress);
      Boolean forceOverwrite = behavior.HasFlag(UploadBehavior.ForceOverwrite);

      var context = SynchronizationContext.Current;
      var @event = behavior.HasFlag(UploadBehavior.Asynchronous) ? null : new ManualResetEvent(false);

      var dialog = new OperationsProgressDialog() {
        Action = OperationAction.Uploading,
        Mode = OperationMode.Preflight,
        TargetPath = String.Format("{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
        SourcePath = Path.GetDirectoryName(items[0])
      };

      dialog.ResetTimer();
      dialog.ShowDialog(new Win32Window(owner));

      CancellationTokenSource token = new CancellationTokenSource();

      try {
        // The token is passed both to the worker and to Task.Run, so the operation and the dialog
        // can cancel the same run.
        var task = Task.Run(() => new FileUploadOperation() {
          forceOverwrite = forceOverwrite, items = items, context = context, dialog = dialog, token = token, target = target,
          state = state, compress = compress, behavior = behavior, owner = owner, @event = @event, manager = this
        }.RunAsync(), token.Token);

        if (@event != null) {
          // The synchronous path pumps the message loop while it waits, so the progress dialog
          // stays responsive. It polls every 250 ms instead of blocking the UI thread. The task
          // signals the event when it ends and is then awaited so its errors reach the catch.
          while (WaitHandle.WaitAny(new WaitHandle[] { @event }, TimeSpan.FromMilliseconds(250)) == WaitHandle.WaitTimeout) {
            Application.DoEvents();
          }

          @event.Dispose();
          @event = null;

          await task;
        } else {
          await task;
        }
      } catch (Exception ex) {
        // A cancelled upload often surfaces as an exception, so a cancelled run returns without an
        // error box.
        if (token.IsCancellationRequested) {
          return;
        }

        // The dialog is switched to a halted state and its timer stopped before the box opens, so
        // elapsed time does not keep counting behind the error.
        dialog.Mode = OperationMode.ErrorsHalted;
        dialog.SuspendTimer();

        TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(ex), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
      } finally {
        token.Dispose();

        dialog.CloseDialog();
        dialog.Dispose();
      }
    }

    public async Task DownloadBlobAsync(ICloudBlobItem item, Stream stream, Func<Boolean> callback) {
      // The callback's result is passed through and the byte position is ignored; with no
      // callback, progress reports return false.
      Func<Int64, Boolean> @async = position => {
        return callback != null && callback();
      };

      if (item is IMountItem) {
        // Mount items download through their own channel, wrapped so progress still reaches the
        // callback.
        using (var wrapper = new ProgressAwareStream(stream, async)) {
          await ((IMountItem)item).DownloadAsync(wrapper);

          return;
        }
      }

      var file = ((FileItem)item).File;

      // Gzip content is first written whole to a temp file, because the download writes into a
      // seekable stream. It is then rewound and decompressed into the caller's stream, so the
      // caller receives the uncompressed bytes.
      if ("gzip".Equals(file.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase)) {
        String tempFileName = Path.GetTempFileName();

        try {
          using (var gzipStream = new FileStream(tempFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read)) {
            await file.GetAsync(gzipStream, async);

            gzipStream.Seek(0, SeekOrigin.Begin);

            using (var gzip = new System.IO.Compression.GZipStream(gzipStream, System.IO.Compression.CompressionMode.Decompress)) {
              await gzip.CopyToAsync(stream);
            }
          }

          return;
        } finally {
          // The temp file is removed on success and on failure alike.
          FileHelper.Delete(tempFileName);
        }
      }

      await file.GetAsync(stream, async);
    }

    /// <summary>
    /// Returns true only when the worker ends normally; a cancelled or failed run returns false.
    /// The source folder is taken from the first item's parent, so all items are expected to share
    /// it.
    /// </summary>
    public async Task<Boolean> DownloadAsync(HandleRef owner, ICloudItem[] items, String target, DownloadBehavior behavior, Object state) {
      var source = items[0].GetParent();
      var context = SynchronizationContext.Current;

      var dialog = new OperationsProgressDialog() {
        Action = OperationAction.Downloading,
        Mode = OperationMode.Preflight,
        SourcePath = String.Format("{0}:{1}", source.StorageAccount.AccountInfo, source is AccountItem ? Properties.Resources.Root : IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
        TargetPath = target
      };

      dialog.ResetTimer();
      dialog.ShowDialog(new Win32Window(owner));

      var handleRef = dialog.HandleRef;

      CancellationTokenSource token = new CancellationTokenSource();

      try {
        await Task.Run(() => new DownloadOperation() {
          behavior = behavior, handleRef = handleRef, items = items, token = token, context = context, dialog = dialog,
          source = source, target = target, manager = this
        }.DownloadAsync(), token.Token);

        return true;
      } catch (Exception ex) {
        if (token.IsCancellationRequested) {
          return false;
        }

        dialog.Mode = OperationMode.ErrorsHalted;
        dialog.SuspendTimer();

        TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(ex), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);

        return false;
      } finally {
        token.Dispose();

        dialog.CloseDialog();
        dialog.Dispose();
      }
    }

    public void ShowProperties(HandleRef owner, ICloudItem[] items) {
      // Shows nothing unless every selected item passes CanShowProperties.
      if (items == null || items.Length == 0 || !items.All(x => CanShowProperties(x))) {
        return;
      }

      // Determine monitor based on a control of the relevant windows handle.
      Screen monitor = Screen.FromControl(ApplicationHelper.MainForm);
      // Only the first item decides whether the account form is used. The forms are then chosen in
      // this order: mount items, folders, shares, and files last.
      var accountItem = items[0] as AccountItem;
      if (accountItem != null) {
        var form = new UI.AccountDetailsForm(accountItem.StorageAccount.AccountInfo) {
          ShowInTaskbar = true
        };

        // When the form closes with OK, a new Azure Files account is built from the edited model
        // and replaces the old one. Listeners are then told the old item was swapped for the new
        // one.
        form.FormClosed += (sender, e) => {
          if (form.DialogResult == DialogResult.OK) {
            var accountInfo = form.Controller.Model.ToStorageAccountInfo();
            if (accountInfo != null) {
              var account = new StorageAccount(accountInfo, StorageAccountType.AzureFiles);

              IoC.Resolve<IAccountManager>().Update((StorageAccount)accountItem.StorageAccount, account);

              NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, accountItem, new AccountItem(account));
            }
          }
        };

        FormHelper.ShowForm(ApplicationHelper.HandleRef, form);

        return;
      }

      if (items.Any(x => x is IMountItem)) {
        FormHelper.ShowForm(ApplicationHelper.HandleRef, new UI.MountItemPropertiesForm(items));

        return;
      }

      if (items.Any(x => x is FolderItem)) {
        FormHelper.ShowForm(ApplicationHelper.HandleRef, new UI.FolderPropertiesForm(items));

        return;
      }

      if (items.Any(x => x is ShareItem)) {
        FormHelper.ShowForm(ApplicationHelper.HandleRef, new UI.SharePropertiesForm(items));

        return;
      }

      FormHelper.ShowForm(ApplicationHelper.HandleRef, new UI.FilePropertiesForm(items));
    }

    public void CreateNewContainer(HandleRef owner, ICloudItem parent) {
      if (parent == null) {
        throw new ArgumentNullException("parent");
      }

      var form = new UI.CreateNewShareForm(parent);
      FormHelper.ShowForm(owner, form);
    }

    public void CreateNewFolder(HandleRef owner, ICloudItem parent) {
      if (parent == null) {
        throw new ArgumentNullException("parent");
      }

      var form = new UI.CreateNewFolderForm(parent);
      FormHelper.ShowForm(owner, form);
    }

    public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, Int32 keyState) {
      if (data == null) {
        throw new ArgumentNullException("data");
      }

      // Each check below refuses the drop outright, before the data formats are looked at. These
      // cover account roots, read-only accounts, read-only mounts and accounts set to the
      // secondary endpoint.
      if (target == null || target is AccountItem) {
        return DragDropEffects.None;
      }

      if (target.StorageAccount.IsReadOnly) {
        return DragDropEffects.None;
      }

      if (target is IMountPoint && ((IMountPoint)target).IsReadOnly) {
        return DragDropEffects.None;
      }

      if (target is IMountItem && ((IMountItem)target).GetMountPoint().IsReadOnly) {
        return DragDropEffects.None;
      }

      if (target.StorageAccount.AccountInfo is StorageAccountInfo && ((StorageAccountInfo)target.StorageAccount.AccountInfo).UseSecondaryEndpoint) {
        return DragDropEffects.None;
      }

      // Data marked download-only by Drag (mount items) can never be dropped into storage.
      if (data.GetDataPresent(CFSTR_DOWNLOADONLY)) {
        return DragDropEffects.None;
      }

      if (data.GetDataPresent(typeof(ICloudItem[]))) {
        var items = data.GetData(typeof(ICloudItem[])) as ICloudItem[];
        if (items != null && items.Length > 0) {
          // Items from another storage type can come in only if their manager supports signatures
          // and none of them is a container or mount item.
          if (target.StorageAccount.Type != items[0].StorageAccount.Type) {
            if (!IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).SupportsSignatures() || items.Any(x => x is ICloudContainerItem || x is IMountItem)) {
              return DragDropEffects.None;
            }
          } else if (target.StorageAccount.Equals(items[0].StorageAccount)) {
            // Dropping non-file items back onto their own parent is refused.
            if (target.Equals(items[0].GetParent()) && items.Any(x => !(x is ICloudBlobItem))) {
              return DragDropEffects.None;
            }

            // Collects the target and all its ancestors, so a folder cannot be dropped into itself
            // or into anything below it.
            var parents = new List<ICloudItem>(new[] { target });

            for (var t = target.GetParent(); t != null; t = t.GetParent()) {
              parents.Add(t);
            }

            foreach (var i in items) {
              if (!(i is StorageItemBase)) {
                return DragDropEffects.None;
              }

              if (!(i is ICloudBlobItem)) {
                if (parents.Contains(i)) {
                  return DragDropEffects.None;
                }
              }
            }
          }
        } else {
          return DragDropEffects.None;
        }
      } else {
        // Plain file-system drops are accepted as they are. Virtual file groups are accepted only
        // when the source supports asynchronous transfer.
        if (data.GetDataPresent(DataFormats.FileDrop)) {
        } else {
          if (data.GetDataPresent("FileGroupDescriptorW")) {
            if (!DragDropHelper.IsAsync(data)) {
              return DragDropEffects.None;
            }
          } else {
            return DragDropEffects.None;
          }
        }
      }

      // Bit 4 of the key state is the Shift key. With allowed Copy|Move, keyState 4 gives Move and
      // keyState 0 gives Copy. If only Copy is allowed and Shift is held, the result is None.
      return allowedEffects & ((keyState & 4) == 4 ? DragDropEffects.Move : DragDropEffects.Copy);
    }

    public KeyValuePair<String, Object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, String hdropTarget) {
      // Accounts and shares cannot be dragged, and null tells the caller nothing was offered.
      if (items == null || items.Length == 0 || items.Any(x => x is AccountItem || x is ShareItem)) {
        return null;
      }

      // Offers the items themselves for in-app drops. Both drop effect formats carry a four-byte
      // integer 1, which is the Copy effect. Each file path is the target folder joined with the
      // item name, so "C:\Temp" and "a.txt" give "C:\Temp\a.txt".
      List<KeyValuePair<String, Object>> data = new List<KeyValuePair<String, Object>>() {
        new KeyValuePair<String, Object>(typeof(ICloudItem[]).ToString(), items),
        new KeyValuePair<String, Object>(CFSTR_PREFERREDDROPEFFECT, new MemoryStream((BitConverter.GetBytes(1)))),
        new KeyValuePair<String, Object>(CFSTR_DROPEFFECT, new MemoryStream((BitConverter.GetBytes(1)))),
        new KeyValuePair<String, Object>(DataFormats.FileDrop, items.Select(x => Path.Combine(hdropTarget, x.Name)).ToArray())
      };

      if (items.Any(x => x is IMountItem)) {
        data.Add(new KeyValuePair<String, Object>(CFSTR_DOWNLOADONLY, new MemoryStream((BitConverter.GetBytes(1)))));
      }

      return data.ToArray();
    }

    public async Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target) {
      // Formats are tried in order: in-app cloud items, then file paths, then virtual file groups.
      // Only the first one present is handled.
      if (dataObj.GetDataPresent(typeof(ICloudItem[]))) {
        var items = dataObj.GetData(typeof(ICloudItem[])) as ICloudItem[];
        if (items != null && items.Length > 0) {
          await CopyMoveAsync(owner, items, target, (effects.HasFlag(DragDropEffects.Move) ? StorageOperationType.Move : StorageOperationType.Copy));
        }
      } else if (dataObj.GetDataPresent(DataFormats.FileDrop)) {
        var paths = dataObj.GetData(DataFormats.FileDrop) as String[];
        if (paths != null && paths.Length > 0) {
          UploadBehavior behavior = 0;

          // A source that supports asynchronous transfer is told the operation has started before
          // the upload runs.
          if (DragDropHelper.IsAsync(dataObj)) {
            behavior |= UploadBehavior.Asynchronous;

            var asyncOperation = DragDropHelper.GetAsync(dataObj);
            if (asyncOperation != null) {
              asyncOperation.StartOperation(IntPtr.Zero);
            }
          }

          if (effects.HasFlag(DragDropEffects.Move)) {
            behavior |= UploadBehavior.Move;
          }

          // Move drops set the Delete flag, so the sources are removed after upload. An
          // asynchronous drop started above is ended whatever the outcome.
          try {
            // Passes false as the state object.
            await UploadAsync(owner, paths, target, behavior, false);
          } finally {
            if (behavior.HasFlag(UploadBehavior.Asynchronous)) {
              // Always reports Copy to the source when ending, even for move drops.
              DragDropHelper.GetAsync(dataObj)?.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);
            }
          }
        }
      } else if (dataObj.GetDataPresent("FileGroupDescriptorW")) {
        try {
          var fileGroupDescriptor = dataObj.GetData("FileGroupDescriptorW") as MemoryStream;
          if (fileGroupDescriptor != null) {
            // All descriptors are kept, so each index matches its position in the group.
            var items = DragDropHelper.EnumDescriptors(fileGroupDescriptor).ToArray();
            // Virtual files are uploaded only when the source offers an async operation object.
            // Errors in this branch are logged and not rethrown, unlike the other branches.
            if (items.Length > 0) {
              var asyncOperation = DragDropHelper.GetAsync(dataObj);
              if (asyncOperation != null) {
                asyncOperation.StartOperation(IntPtr.Zero);

                await UploadAsync(owner, dataObj, items, target);
              }
            }
          }
        } catch (Exception exc) {
          Log.Exception(exc);
        }
      }
    }

    public ICloudItem GetContainer(ICloudItem item) {
      if (item == null) {
        throw new ArgumentNullException("item");
      }

      // Accounts have no container, and containers are their own container. Folders and files map
      // to a new share item for their share; anything else is assumed to be a file.
      if (item is ICloudAccountItem) {
        return null;
      }

      if (item is ICloudContainerItem) {
        return item;
      }

      if (item is ICloudFolderItem) {
        return new ShareItem(((FolderItem)item).Folder.Share);
      }

      return new ShareItem(((FileItem)item).File.Share);
    }

    public ICloudItem GetChild(ICloudItem parent, String name) {
      if (parent == null) {
        throw new ArgumentNullException("item");
      }

      if (parent is ICloudAccountItem) {
        // Under an account, the name becomes a share.
        return new ShareItem(new Infrastructure.Share(((AccountItem)parent).StorageAccount, new Infrastructure.ShareProperties(name)));
      }

      if (parent is ICloudContainerItem) {
        // Trailing slashes are trimmed and one is added back, so "docs//" becomes "docs/".
        return new FolderItem(new Infrastructure.Folder(((ShareItem)parent).Share, new Infrastructure.FolderProperties(name.TrimEnd('/') + "/")));
      }

      if (parent is ICloudFolderItem) {
        var pfi = ((FolderItem)parent).Folder;
        // Nested folder names include the parent's path. Parent "a/" with name "b" gives "a/b/".
        return new FolderItem(new Infrastructure.Folder(pfi.Share, pfi, new Infrastructure.FolderProperties(pfi.Properties.Name + name.TrimEnd('/') + "/")));
      }

      // Files and other items have no children.
      return null;
    }
  }
}
