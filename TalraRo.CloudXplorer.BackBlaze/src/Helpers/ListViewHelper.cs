/*
 * Gives a WinForms list view the Explorer theme, double buffering and hidden focus rectangles by
 * sending native window messages.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.BackBlaze.Helpers
{
    internal static class ListViewHelper
    {
        public static void SetupTheme(ListView control)
        {
            // For this message, the third argument is the mask of styles to change and the fourth
            // is their new value.
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), NativeMethods.LVM_SETEXTENDEDLISTVIEWSTYLE, NativeMethods.LVS_EX_DOUBLEBUFFER, (IntPtr)0x10000);
            NativeMethods.SetWindowTheme(new HandleRef(control, control.Handle), "explorer", null);
            //WM_CHANGEUISTATE: UIS_SET with UISF_HIDEFOCUS
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), 0x127, 0x10001, IntPtr.Zero);
        }
    }
}
