using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NativeMethods = TalraRo.CloudXplorer.Common.NativeMethods;

namespace TalraRo.CloudXplorer.GoogleStorage.Helpers
{
    /// <summary>
    /// ListView related helper functions.
    /// </summary>
    internal static class ListViewHelper
    {
        public static void SetupTheme( this ListView control )
        {
            //
            // Use the LVS_EX_DOUBLEBUFFER extended ListView style. This reduces flicker... just a bit
            //
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), NativeMethods.LVM_SETEXTENDEDLISTVIEWSTYLE, NativeMethods.LVS_EX_DOUBLEBUFFER, new IntPtr(NativeMethods.LVS_EX_DOUBLEBUFFER));
            // The "explorer" theme gives the list the Windows Explorer look.
            NativeMethods.SetWindowTheme(new HandleRef(control, control.Handle), "explorer", null);
            // UIS_SET with UISF_HIDEFOCUS
            NativeMethods.SendMessage(new HandleRef(control, control.Handle), NativeMethods.WM_CHANGEUISTATE, 0x10001, IntPtr.Zero);
        }
    }
}
