/*
 * Deletes files through the Windows shell, optionally to the Recycle Bin and optionally with no
 * dialogs.
 */
using System;
using System.Runtime.InteropServices;

namespace TalraRo.AzureXplorer.Helpers
{
	internal static class ShellFileOperationHelper
	{
		/// <summary>
		/// Builds the double-null-terminated list SHFileOperation reads from pFrom: each name
		/// followed by a null, then one more null.
		/// </summary>
		private static string ValuesToMultiString(string[] values)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			foreach (string value in values)
			{
				sb.Append(value).Append('\0');
			}

			sb.Append('\0');

			return sb.ToString();
		}

		/// <summary>
		/// owner supplies the window handle that any shell dialog is parented to.
		/// </summary>
		public static void DeleteFiles(HandleRef owner, string[] names, bool silent, bool allowUndo)
		{
			// The list is copied to unmanaged memory, which the finally block frees even if the
			// shell call throws.
			IntPtr from = Marshal.StringToHGlobalAuto(ValuesToMultiString(names));
			try
			{
				NativeMethods.SHFILEOPSTRUCT operation = new NativeMethods.SHFILEOPSTRUCT()
				{
					hwnd = owner.Handle,
					wFunc = NativeMethods.FO_FUNC.FO_DELETE,
					pFrom = from,
					fFlags = allowUndo ? NativeMethods.FILEOP_FLAGS.FOF_ALLOWUNDO : (NativeMethods.FILEOP_FLAGS)0
				};

				if (silent)
				{
					// FOF_NO_UI which is FOF_NOCONFIRMATION | FOF_NOERRORUI | FOF_SILENT | FOF_NOCONFIRMMKDIR

					operation.fFlags |= NativeMethods.FILEOP_FLAGS.FOF_NOCONFIRMATION | NativeMethods.FILEOP_FLAGS.FOF_NOERRORUI | NativeMethods.FILEOP_FLAGS.FOF_SILENT | NativeMethods.FILEOP_FLAGS.FOF_NOCONFIRMMKDIR;
				}

				NativeMethods.SHFileOperation(ref operation);
			}
			finally
			{
				if (from != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(from);
				}
			}
		}
	}
}
