using System;
using System.Runtime.InteropServices;

namespace TalraRo.TableXplorer.Azure
{
    /// <summary>
    /// The Win32 calls of the grid, the query editor, the list views and the sequential GUID generator.
    /// </summary>
    internal static class NativeMethods
    {
        internal enum EditControlMessage
        {
            EM_SETSEL = 0x00B1,
            EM_SETMARGINS = 0x00D3
        }

        [Flags]
        internal enum ScrollInfoMask : uint
        {
            SIF_RANGE = 0x1,
            SIF_PAGE = 0x2,
            SIF_POS = 0x4,
            SIF_TRACKPOS = 0x10,
            SIF_ALL = SIF_RANGE | SIF_PAGE | SIF_POS | SIF_TRACKPOS
        }

        internal enum ScrollBarDirection
        {
            SB_HORZ = 0,
            SB_VERT = 1,
            SB_CTL = 2,
            SB_BOTH = 3
        }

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

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetScrollInfo(HandleRef hWnd, ScrollBarDirection fnBar, ref SCROLLINFO lpsi);

        [StructLayout(LayoutKind.Sequential)]
        internal struct GUIDDATA
        {
            public int Data1;
            public short Data2;
            public short Data3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data4;
        }

        [DllImport("rpcrt4.dll", SetLastError = false)]
        internal static extern int UuidCreateSequential(out GUIDDATA uuid);

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        internal static extern int SetWindowTheme(HandleRef hWnd, string pszSubAppName, string pszSubIdList);
    }
}
