/*
 * Loads the small shell icon for the system directory through SHGetFileInfo and returns it as a
 * managed Icon, or null when none is available.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using NativeMethods = TalraRo.CloudXplorer.Common.NativeMethods;

namespace TalraRo.CloudXplorer.GoogleStorage.Helpers
{
    /// <summary>
    /// Image list helper functions.
    /// </summary>
    internal static class ImageListHelper
    {
        /// <summary>
        /// Gets the system32 folder icon for windows client and server
        /// </summary>
        public static Icon GetSystem32FolderIcon()
        {
            var fileInfo = new NativeMethods.SHFILEINFO
                               {
                                   szDisplayName = string.Empty,
                                   szTypeName = string.Empty
                               };

            // With SHGFI_USEFILEATTRIBUTES the shell uses the Directory attribute passed here
            // instead of reading the folder, and SHGFI_ICON fills hIcon in fileInfo.
            IntPtr result =
                NativeMethods.SHGetFileInfo(Environment.SystemDirectory, FileAttributes.Directory, ref fileInfo,
                                            Marshal.SizeOf(fileInfo), NativeMethods.SHGFI.SHGFI_ICON |
                                                                      NativeMethods.SHGFI.SHGFI_SMALLICON |
                                                                      NativeMethods.SHGFI.SHGFI_USEFILEATTRIBUTES);

            if (result != IntPtr.Zero && fileInfo.hIcon != IntPtr.Zero)
            {
                // Icon.FromHandle does not own the native handle, so a clone is taken before
                // DestroyIcon releases it; the caller owns the returned icon.
                Icon icon = (Icon)Icon.FromHandle(fileInfo.hIcon).Clone();
                NativeMethods.DestroyIcon(fileInfo.hIcon);
                return icon;
            }

            return null;
        }
    }
}
