using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalraRo.TableXplorer.SimpleDB
{
    /// <summary>
    /// The Win32 calls of the grid, the query editor, the list views, the size formatter and the sequential GUID generator.
    /// </summary>
    internal static class NativeMethods
    {
        internal const int EM_SETSEL = 0x00B1;
        internal const int LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1036;
        internal const int LVS_EX_DOUBLEBUFFER = 0x00010000;

        [StructLayout(LayoutKind.Sequential)]
        internal struct SCROLLINFO
        {
            public uint cbSize;
            public uint fMask;
            public int nMin;
            public int nMax;
            public uint nPage;
            public int nPos;
            public int nTrackPos;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct GUIDDATA
        {
            public int Data1;
            public short Data2;
            public short Data3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data4;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetScrollInfo(HandleRef hWnd, int fnBar, ref SCROLLINFO lpsi);

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        internal static extern int SetWindowTheme(HandleRef hWnd, string pszSubAppName, string pszSubIdList);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr StrFormatByteSize(long qdw, StringBuilder pszBuf, int cchBuf);

        [DllImport("rpcrt4.dll", SetLastError = false)]
        internal static extern int UuidCreateSequential(out GUIDDATA uuid);
    }
}
