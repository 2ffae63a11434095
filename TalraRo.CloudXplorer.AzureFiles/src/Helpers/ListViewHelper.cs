/*
 * Applies native styling to a WinForms ListView through Win32 calls. It turns on double buffering
 * through the extended list view style, gives the control the Explorer visual theme, and hides
 * focus rectangles. Reading control.Handle creates the window handle if it does not exist yet.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NativeMethods = TalraRo.CloudXplorer.Common.NativeMethods;

namespace TalraRo.CloudXplorer.AzureFiles.Helpers
{
    internal static class ListViewHelper
    {
        private const int LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1036;
        private const int LVS_EX_DOUBLEBUFFER = 0x10000;
        private const int WM_CHANGEUISTATE = 0x127;
        private const int UIS_SET_HIDEFOCUS = 0x10001;

        public static void SetupTheme(ListView control)
        {
            // The double-buffer flag is passed as both the mask and the value, so only that one
            // style bit changes.
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), LVM_SETEXTENDEDLISTVIEWSTYLE, LVS_EX_DOUBLEBUFFER, (IntPtr)LVS_EX_DOUBLEBUFFER);
            NativeMethods.SetWindowTheme(new HandleRef(control, control.Handle), "explorer", null);
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), WM_CHANGEUISTATE, UIS_SET_HIDEFOCUS, IntPtr.Zero);
        }
    }
}
