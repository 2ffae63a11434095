/*
 * Fills a ShellInfo with only the attributes it asks for. Display name, type name, icon index and
 * icon come from one Windows shell SHGetFileInfo call. That call is made with the blob's name, the
 * info's file attributes and shell flags mapped from the requested attributes. Last-modified time
 * and size come from BlobHelper. A requested field gets an empty or -1 default when its source has
 * nothing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.Helpers
{
    internal static class ShellInfoHelper
    {
        public static void GetShellInfo(IBlobItem item, ShellInfo info)
        {
            NativeMethods.SHGFI flags = NativeMethods.SHGFI.LargeIcon;

            // This array and flagsArray are parallel, so the attribute at index i turns on the
            // flag at the same index, and both arrays must change together.
            ShellInfoAttributes[] attributes = new ShellInfoAttributes[]
            {
                ShellInfoAttributes.DisplayName,
                ShellInfoAttributes.Icon,
                ShellInfoAttributes.SmallIcon,
                ShellInfoAttributes.SysIconIndex,
                ShellInfoAttributes.TypeName,
                ShellInfoAttributes.UseFileAttributes
            };
            NativeMethods.SHGFI[] flagsArray = new NativeMethods.SHGFI[]
            {
                NativeMethods.SHGFI.DisplayName,
                NativeMethods.SHGFI.Icon,
                NativeMethods.SHGFI.SmallIcon,
                NativeMethods.SHGFI.SysIconIndex,
                NativeMethods.SHGFI.TypeName,
                NativeMethods.SHGFI.UseFileAttributes
            };
            for (int i = 0; i < attributes.Length; ++i)
            {
                if (info.HasAttribute(attributes[i]))
                {
                    flags |= flagsArray[i];
                }
            }

            NativeMethods.SHFILEINFO shinfo = new NativeMethods.SHFILEINFO()
            {
                szDisplayName = string.Empty,
                szTypeName = string.Empty
            };
            // A zero return counts as failure, and the text and index fields below then use their
            // defaults.
            bool result = NativeMethods.SHGetFileInfo(item.Name, info.FileAttributes,
                ref shinfo, Marshal.SizeOf(shinfo), flags) != IntPtr.Zero;

            if (info.HasAttribute(ShellInfoAttributes.DisplayName))
            {
                info.DisplayName = result ? shinfo.szDisplayName : item.Name ?? string.Empty;
            }
            if (info.HasAttribute(ShellInfoAttributes.TypeName))
            {
                info.TypeName = result ? shinfo.szTypeName : string.Empty;
            }
            if (info.HasAttribute(ShellInfoAttributes.SysIconIndex))
            {
                info.IconIndex = result ? shinfo.iIcon : -1;
            }

            if (info.HasAttribute(ShellInfoAttributes.LastModified))
            {
                DateTime utc = BlobHelper.GetBlobLastModifiedUtc(item);
                // MinValue means no time is known; any other value is shown in local time.
                info.LastModified = (utc == DateTime.MinValue ? string.Empty : utc.ToLocalTime().ToString());
            }
            if (info.HasAttribute(ShellInfoAttributes.Size))
            {
                long bytes = BlobHelper.GetBlobLength(item);
                info.Size = (bytes < 0 ? string.Empty : BlobHelper.FormatSize(bytes, true));
            }

            if (result && (shinfo.hIcon != IntPtr.Zero))
            {
                if (info.HasAttribute(ShellInfoAttributes.Icon))
                {
                    // Icon.FromHandle doesn't own the shell's handle. A clone is kept, and the
                    // handle is destroyed next whether or not Icon was requested.
                    info.Icon = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
                }
                NativeMethods.DestroyIcon(shinfo.hIcon);
            }
        }
    }
}
