using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace TalraRo.CloudXplorer
{
    /// <summary>
    /// Declarations of the Windows API functions, structures and messages the main program calls.
    /// </summary>
    internal static class NativeMethods
    {
        public const int WM_PAINT = 0x000F;
        public const int WM_SETCURSOR = 0x0020;
        public const int WM_CHANGEUISTATE = 0x0127;
        public const int WM_CLIPBOARDUPDATE = 0x031D;

        public const int IDC_HAND = 32649;

        public const int SB_HORZ = 0;
        public const uint SIF_RANGE = 0x0001;
        public const uint SIF_POS = 0x0004;

        public const int LVM_FIRST = 0x1000;
        public const int LVM_DELETEITEM = LVM_FIRST + 8;
        public const int LVM_DELETEALLITEMS = LVM_FIRST + 9;
        public const int LVM_GETNEXTITEM = LVM_FIRST + 12;
        public const int LVM_GETEDITCONTROL = LVM_FIRST + 24;
        public const int LVM_GETHEADER = LVM_FIRST + 31;
        public const int LVM_SETITEMSTATE = LVM_FIRST + 43;
        public const int LVM_SETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 54;
        public const int LVS_EX_DOUBLEBUFFER = 0x00010000;
        public const int LVNI_SELECTED = 0x0002;
        public const int LVIF_STATE = 0x0008;
        public const int LVIS_SELECTED = 0x0002;
        public const int LVIS_CUT = 0x0004;
        public const int LVIS_DROPHILITED = 0x0008;

        public const int HDM_FIRST = 0x1200;
        public const int HDM_GETITEM = HDM_FIRST + 11;
        public const int HDM_SETITEM = HDM_FIRST + 12;
        public const int HDF_SORTDOWN = 0x0200;
        public const int HDF_SORTUP = 0x0400;

        public const int TV_FIRST = 0x1100;
        public const int TVM_GETEDITCONTROL = TV_FIRST + 15;
        public const int TVM_SETEXTENDEDSTYLE = TV_FIRST + 44;
        public const int TVIF_STATE = 0x0008;
        public const int TVIS_CUT = 0x0004;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LVITEM
        {
            public int mask;
            public int iItem;
            public int iSubItem;
            public int state;
            public int stateMask;
            public string pszText;
            public int cchTextMax;
            public int iImage;
            public IntPtr lParam;
            public int iIndent;
            public int iGroupId;
            public int cColumns;
            public IntPtr puColumns;
        }

        /// <summary>
        /// The header item (HDITEM) sent with HDM_GETITEM and HDM_SETITEM.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LVCOLUMN
        {
            public int mask;
            public int cxy;
            public IntPtr pszText;
            public IntPtr hbm;
            public int cchTextMax;
            public int fmt;
            public IntPtr lParam;
            public int iImage;
            public int iOrder;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            public IntPtr pszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SCROLLINFO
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
        public struct Win32Point
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ShDragImage
        {
            public Size sizeDragImage;
            public Win32Point ptOffset;
            public IntPtr hbmpDragImage;
            public int crColorKey;
        }

        [ComImport]
        [Guid("46EB5926-582E-4017-9FDF-E8998DAA0950")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IImageList
        {
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessageLVITEM(HandleRef hWnd, int msg, IntPtr wParam, ref LVITEM lvi);

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessageLVCOLUMN(HandleRef hWnd, int msg, IntPtr wParam, ref LVCOLUMN lvc);

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessageTVITEM(HandleRef hWnd, int msg, IntPtr wParam, ref TVITEM tvi);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(HandleRef hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetScrollInfo(HandleRef hWnd, int fnBar, ref SCROLLINFO lpsi);

        [DllImport("user32.dll")]
        public static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

        [DllImport("user32.dll")]
        public static extern IntPtr SetCursor(IntPtr hCursor);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool RemoveClipboardFormatListener(IntPtr hwnd);

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        public static extern int SetWindowTheme(HandleRef hWnd, string pszSubAppName, string pszSubIdList);

        [DllImport("shell32.dll")]
        public static extern int SHGetImageList(int iImageList, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IImageList ppv);

        [DllImport("comctl32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ImageList_GetIconSize(IntPtr himl, out int cx, out int cy);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);
    }
}
