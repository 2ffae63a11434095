/*
 * Applies native styling to a WinForms ListView through Win32 calls: double-buffered drawing, the
 * Explorer visual theme and hidden focus rectangles.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NativeMethods = TalraRo.CloudXplorer.Common.NativeMethods;

namespace TalraRo.CloudXplorer.GoogleDrive.Helpers
{
    internal static class ListViewHelper
    {
        private const int LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1036;
        private const int LVS_EX_DOUBLEBUFFER = 0x10000;
        private const int WM_CHANGEUISTATE = 0x127;
        private const int UIS_SET_HIDEFOCUS = 0x10001;

        public static void SetupTheme(ListView control)
        {
            // Reading Control.Handle creates the window handle if it does not exist yet, so these
            // calls work before the control is shown.
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), LVM_SETEXTENDEDLISTVIEWSTYLE, LVS_EX_DOUBLEBUFFER, new IntPtr(LVS_EX_DOUBLEBUFFER));
            NativeMethods.SetWindowTheme(new HandleRef(control, control.Handle), "explorer", null);
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), WM_CHANGEUISTATE, UIS_SET_HIDEFOCUS, IntPtr.Zero);
        }
    }
}
