/*
 * Deletes files through the shell file operation call. The names are packed into the
 * double-null-terminated list the call expects, in an unmanaged buffer that is freed afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalraRo.CloudXplorer.Common
{
	public static class ShellFileOperationHelper
	{
		private static string ValuesToMultiString(string[] values)
		{
			var sb = new StringBuilder();
			foreach (string value in values)
			{
				sb.Append(value).Append('\0');
			}
			// Each name ends with a null, and one extra null ends the list, so {"a","b"} becomes
			// "a\0b\0\0".
			sb.Append('\0');
			return sb.ToString();
		}

		public static void DeleteFiles(HandleRef owner, string[] names, bool silent, bool allowUndo)
		{
			// The list is placed in unmanaged memory so it can be passed as a raw pointer. The
			// finally block frees it even if the call throws.
			var pFrom = Marshal.StringToHGlobalAuto(ValuesToMultiString(names));

			try
			{
				var op = new NativeMethods.SHFILEOPSTRUCT
				{
					hwnd = owner.Handle,
					wFunc = NativeMethods.FO_FUNC.FO_DELETE,
					pFrom = pFrom,
					fFlags = (allowUndo ? NativeMethods.FILEOP_FLAGS.FOF_ALLOWUNDO : 0),
				};

				if (silent)
				{
					// Silent mode suppresses the progress, confirmation and error dialogs.
					op.fFlags |= NativeMethods.FILEOP_FLAGS.FOF_SILENT
						| NativeMethods.FILEOP_FLAGS.FOF_NOCONFIRMATION
							| NativeMethods.FILEOP_FLAGS.FOF_NOCONFIRMMKDIR
								| NativeMethods.FILEOP_FLAGS.FOF_NOERRORUI;
				}

				NativeMethods.SHFileOperation(ref op);
			}
			finally
			{
				if (pFrom != IntPtr.Zero)
					Marshal.FreeHGlobal(pFrom);
			}
		}
	}
}
