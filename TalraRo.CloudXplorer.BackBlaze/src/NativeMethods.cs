using System;
using System.Runtime.InteropServices;

namespace TalraRo.CloudXplorer.BackBlaze
{
	/// <summary>
	/// The Windows calls the list views of this plug-in make.
	/// </summary>
	internal static class NativeMethods
	{
		public const int LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1000 + 54;

		public const int LVS_EX_DOUBLEBUFFER = 0x10000;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, IntPtr lParam);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		public static extern int SetWindowTheme(HandleRef hWnd, string subAppName, string subIdList);
	}
}
