/*
 * Gives a ListView an Explorer-style look through Win32 calls: double buffering, the "explorer"
 * visual theme and hidden focus rectangles. Reading control.Handle creates the window handle if it
 * does not exist yet.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NativeMethods = TalraRo.CloudXplorer.Common.NativeMethods;

namespace TalraRo.CloudXplorer.AmazonS3.Helpers
{
    internal static class ListViewHelper
    {
        private const int LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1036;
        private const int LVS_EX_DOUBLEBUFFER = 0x10000;
        private const int WM_CHANGEUISTATE = 0x127;
        private const int UIS_SET = 1;
        private const int UISF_HIDEFOCUS = 1;

        public static void SetupTheme(this ListView control)
        {
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), LVM_SETEXTENDEDLISTVIEWSTYLE, LVS_EX_DOUBLEBUFFER, new IntPtr(LVS_EX_DOUBLEBUFFER));
            NativeMethods.SetWindowTheme(new HandleRef(control, control.Handle), "explorer", null);
            // WM_CHANGEUISTATE takes the action in the low word and the flags in the high word,
            // hence the shift by 16.
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), WM_CHANGEUISTATE, UIS_SET | (UISF_HIDEFOCUS << 16), IntPtr.Zero);
        }
    }
}
