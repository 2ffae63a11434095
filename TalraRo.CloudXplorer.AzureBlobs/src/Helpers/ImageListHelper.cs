/*
 * Gets the small shell icon for the system directory. SHGetFileInfo is called with the directory
 * attribute and SHGFI_USEFILEATTRIBUTES, so the shell answers from that attribute rather than by
 * inspecting the folder. The method returns null when the shell gives no icon.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureBlobs.Helpers
{
    internal static class ImageListHelper
    {
        public static Icon GetSystem32FolderIcon()
        {
            NativeMethods.SHFILEINFO info = new NativeMethods.SHFILEINFO();
            info.szDisplayName = string.Empty;
            info.szTypeName = string.Empty;
            if (NativeMethods.SHGetFileInfo(Environment.SystemDirectory, FileAttributes.Directory, ref info,
                Marshal.SizeOf(info), NativeMethods.SHGFI.SHGFI_USEFILEATTRIBUTES | NativeMethods.SHGFI.SHGFI_ICON |
                NativeMethods.SHGFI.SHGFI_SMALLICON) != IntPtr.Zero)
            {
                if (info.hIcon != IntPtr.Zero)
                {
                    // The clone is a managed copy with its own handle, so the native icon from the
                    // shell can be destroyed right away without invalidating the returned icon.
                    var retVal = (Icon)Icon.FromHandle(info.hIcon).Clone();
                    NativeMethods.DestroyIcon(info.hIcon);
                    return retVal;
                }
            }
            return null;
        }
    }
}
