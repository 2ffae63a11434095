using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AmazonS3.Helpers
{
    /// <summary>
    /// Helpers the storage manager calls on items, names and the progress dialog.
    /// </summary>
    internal static class S3Extensions
    {
        extension(ICloudItem item)
        {
            /// <summary>
            /// The bytes an item holds: its size, or for a folder the sum of all objects below it.
            /// Lists synchronously, so call it off the UI thread.
            /// </summary>
            public long TotalSize
            {
                get
                {
                    var folderItem = item as FolderItem;
                    if (folderItem != null)
                    {
                        return folderItem.Folder.GetFiles(true).Sum(x => x.Properties.Length.GetValueOrDefault());
                    }
                    return item.Size.GetValueOrDefault();
                }
            }
        }

        /// <summary>
        /// The objects of a folder (placeholders left out), with those of its subfolders when
        /// recursive. Lists synchronously, so call it off the UI thread.
        /// </summary>
        public static IEnumerable<S3Object> GetFiles(this S3Folder folder, bool recursive)
        {
            return folder.ListObjectsAsync(true, recursive).GetAwaiter().GetResult().OfType<S3Object>().ToList();
        }

        /// <summary>
        /// Turns a dropped file's relative path into an object name: "a\b.txt" becomes "a/b.txt".
        /// </summary>
        public static string AdjustObjectName(this string fileName)
        {
            return fileName.Replace(Path.DirectorySeparatorChar, '/').Replace('\\', '/').TrimStart('/');
        }

        extension(OperationsProgressDialog dialog)
        {
            /// <summary>
            /// The message that sets the dialog's info: a non-zero wParam means the work now
            /// runs, zero resets it.
            /// </summary>
            public static int WmSetinfo
            {
                get { return 0x0400 + 0x65; }
            }

            /// <summary>
            /// Null clears the time remaining once the work is done.
            /// </summary>
            public TimeSpan? RemainingTime
            {
                set { dialog.ShowsTimeRemaining = value != null; }
            }

            /// <summary>
            /// Shows the bytes done of TotalSize.
            /// </summary>
            public void OnProgressChanged(ulong value)
            {
                dialog.Size = value;
                if (dialog.TotalSize > 0)
                {
                    dialog.TotalValue = 100;
                    dialog.Value = Math.Min(value, dialog.TotalSize) * 100 / dialog.TotalSize;
                }
            }
        }

        /// <summary>
        /// Delivers a dialog message to the progress dialog whose window this is, on its thread.
        /// </summary>
        public static void DispatchMessageAscyn(this IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            var form = Control.FromHandle(hwnd);
            var dialog = form != null ? form.Tag as OperationsProgressDialog : null;
            if (dialog == null || form.IsDisposed)
            {
                return;
            }
            form.BeginInvoke(new Action(() =>
            {
                if (msg == OperationsProgressDialog.WmSetinfo && !form.IsDisposed)
                {
                    dialog.Mode = wParam != IntPtr.Zero ? OperationMode.Run : OperationMode.Preflight;
                }
            }));
        }
    }

    internal static class FileHelper
    {
        /// <summary>
        /// Deletes a temporary file; a file still in use or already gone is left as it is.
        /// </summary>
        public static void Delete(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
