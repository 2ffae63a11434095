using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common
{
	/// <summary>
	/// Type names, display texts and icons of cloud items, taken from the shell by name and
	/// attributes; where the shell gives none, from the extension and the system icons.
	/// </summary>
	public static class ShellInfoHelper
	{
		public static void GetShellInfo(ICloudItem item, ShellInfo info)
		{
			var isFolder = item is ICloudFolderItem || item is ICloudContainerItem || item is ICloudAccountItem
				|| (info.FileAttributes & FileAttributes.Directory) != 0;
			var extension = isFolder ? string.Empty : Path.GetExtension(item.Name ?? string.Empty).ToLowerInvariant();
			info.IconKey = isFolder ? "folder" : (extension.Length > 0 ? extension : "file");

			if ((info.Attributes & ShellInfoAttributes.TypeName) != 0)
			{
				var shell = new NativeMethods.SHFILEINFO();
				info.TypeName = NativeMethods.SHGetFileInfo("x" + extension, isFolder ? FileAttributes.Directory : FileAttributes.Normal, ref shell,
					Marshal.SizeOf(shell), NativeMethods.SHGFI.SHGFI_USEFILEATTRIBUTES | NativeMethods.SHGFI.SHGFI_TYPENAME) != IntPtr.Zero
					&& !string.IsNullOrEmpty(shell.szTypeName)
						? shell.szTypeName
						: isFolder ? "File folder" : extension.Length > 1 ? extension.Substring(1).ToUpperInvariant() + " File" : "File";
			}
			if ((info.Attributes & ShellInfoAttributes.DisplayName) != 0)
			{
				info.DisplayName = item.Name;
			}
			if ((info.Attributes & ShellInfoAttributes.LastModified) != 0)
			{
				info.LastModified = item.LastModifiedUtc?.ToLocalTime().ToString("g", CultureInfo.CurrentCulture) ?? string.Empty;
			}
			if ((info.Attributes & ShellInfoAttributes.Size) != 0)
			{
				info.Size = !isFolder && item.Size.HasValue ? FormatHelper.FormatSize(item.Size.Value, true) : string.Empty;
			}
			if ((info.Attributes & ShellInfoAttributes.Icon) != 0)
			{
				info.Icon = GetIcon(info.IconKey, (info.Attributes & ShellInfoAttributes.SmallIcon) != 0, item.IsLink);
			}
		}

		/// <summary>The icon of an icon key from GetShellInfo ("folder", "file" or an extension).</summary>
		public static Icon GetIcon(string iconKey, bool smallIcon, bool isLink)
		{
			var isFolder = iconKey == "folder";
			var flags = NativeMethods.SHGFI.SHGFI_USEFILEATTRIBUTES | NativeMethods.SHGFI.SHGFI_ICON
				| (smallIcon ? NativeMethods.SHGFI.SHGFI_SMALLICON : NativeMethods.SHGFI.SHGFI_LARGEICON)
				| (isLink ? NativeMethods.SHGFI.SHGFI_LINKOVERLAY : 0);
			return GetShellIcon(isFolder ? "folder" : "x" + (iconKey == "file" ? string.Empty : iconKey),
				isFolder ? FileAttributes.Directory : FileAttributes.Normal, flags, smallIcon)
				?? new Icon(isFolder ? SystemIcons.WinLogo : SystemIcons.Application, Size(smallIcon));
		}

		public static Icon GetHardDriveIcon(bool smallIcon)
		{
			// The system drive; Mono has no system directory.
			var systemDirectory = Environment.SystemDirectory;
			return GetShellIcon(string.IsNullOrEmpty(systemDirectory) ? null : Path.GetPathRoot(systemDirectory), FileAttributes.Directory,
				NativeMethods.SHGFI.SHGFI_ICON | (smallIcon ? NativeMethods.SHGFI.SHGFI_SMALLICON : NativeMethods.SHGFI.SHGFI_LARGEICON), smallIcon)
				?? new Icon(SystemIcons.WinLogo, Size(smallIcon));
		}

		private static Size Size(bool smallIcon)
		{
			return smallIcon ? new Size(16, 16) : new Size(32, 32);
		}

		private static Icon GetShellIcon(string path, FileAttributes attributes, NativeMethods.SHGFI flags, bool smallIcon)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			var shell = new NativeMethods.SHFILEINFO();
			if (NativeMethods.SHGetFileInfo(path, attributes, ref shell, Marshal.SizeOf(shell), flags) == IntPtr.Zero || shell.hIcon == IntPtr.Zero)
			{
				return null;
			}
			// Cloned before the handle is destroyed, so the icon stays valid.
			var icon = (Icon)Icon.FromHandle(shell.hIcon).Clone();
			NativeMethods.DestroyIcon(shell.hIcon);
			return icon;
		}
	}
}
