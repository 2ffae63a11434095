using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using TalraRo.CloudXplorer.Common.NativeInterfaces;

namespace TalraRo.CloudXplorer.Common
{
	/// <summary>
	/// Windows API calls of Common and the plug-ins (under Mono, stubs/native stands in for the DLLs).
	/// </summary>
	public static class NativeMethods
	{
		public const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
		public const int LVM_SETITEMSTATE = 0x102B;
		public const int LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1036;
		public const int LVS_EX_DOUBLEBUFFER = 0x10000;
		public const int LVIF_STATE = 0x8;
		public const int LVIS_SELECTED = 0x2;
		public const int WM_CHANGEUISTATE = 0x127;

		[Flags]
		public enum FILEOP_FLAGS : ushort
		{
			FOF_SILENT = 0x4,
			FOF_NOCONFIRMATION = 0x10,
			FOF_ALLOWUNDO = 0x40,
			FOF_NOCONFIRMMKDIR = 0x200,
			FOF_NOERRORUI = 0x400,
		}

		public enum FO_FUNC : uint
		{
			FO_MOVE = 1,
			FO_COPY = 2,
			FO_DELETE = 3,
			FO_RENAME = 4,
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct SHFILEOPSTRUCT
		{
			public IntPtr hwnd;
			public FO_FUNC wFunc;
			public IntPtr pFrom;
			public IntPtr pTo;
			public FILEOP_FLAGS fFlags;
			[MarshalAs(UnmanagedType.Bool)]
			public bool fAnyOperationsAborted;
			public IntPtr hNameMappings;
			public string lpszProgressTitle;
		}

		/// <summary>One record of a FileGroupDescriptorW block.</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct FILEDESCRIPTOR
		{
			public uint dwFlags;
			public Guid clsid;
			public int sizelcx;
			public int sizelcy;
			public int pointlx;
			public int pointly;
			public uint dwFileAttributes;
			public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
			public uint nFileSizeHigh;
			public uint nFileSizeLow;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string cFileName;
		}

		[Flags]
		public enum SHGFI : uint
		{
			SHGFI_ICON = 0x100,
			SHGFI_DISPLAYNAME = 0x200,
			SHGFI_TYPENAME = 0x400,
			SHGFI_ATTRIBUTES = 0x800,
			SHGFI_SYSICONINDEX = 0x4000,
			SHGFI_LINKOVERLAY = 0x8000,
			SHGFI_LARGEICON = 0x0,
			SHGFI_SMALLICON = 0x1,
			SHGFI_USEFILEATTRIBUTES = 0x10,
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct SHFILEINFO
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct LVITEM
		{
			public int mask;
			public int iItem;
			public int iSubItem;
			public int state;
			public int stateMask;
			public IntPtr pszText;
			public int cchTextMax;
			public int iImage;
			public IntPtr lParam;
		}

		/// <summary>The browser object behind WebBrowser.ActiveXInstance (only the members called).</summary>
		[ComImport]
		[Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
		[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
		public interface IWebBrowser2
		{
			/// <summary>Whether the browser shows no dialog boxes of its own.</summary>
			[DispId(551)]
			bool Silent { get; set; }
		}

		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr StrFormatByteSize(long qdw, StringBuilder pszBuf, int cchBuf);

		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr StrFormatKBSize(long qdw, StringBuilder pszBuf, int cchBuf);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

		[DllImport("ole32.dll")]
		public static extern int CreateStreamOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, out IStream ppstm);

		[DllImport("ole32.dll")]
		public static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern int SHCreateItemFromRelativeName(IShellItem psiParent, string pszName, IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItem ppv);

		[DllImport("shell32.dll")]
		public static extern int SHCreateShellItemArrayFromDataObject(IDataObject pdo, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SHGetFileInfo(string pszPath, FileAttributes dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, SHGFI uFlags);

		[DllImport("user32.dll")]
		public static extern bool DestroyIcon(IntPtr hIcon);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessageLVITEM(HandleRef hWnd, int msg, int wParam, ref LVITEM lParam);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		public static extern int SetWindowTheme(HandleRef hWnd, string pszSubAppName, string pszSubIdList);

		[DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);
	}
}
