/*
 * Gives a WinForms ListView the look of Explorer lists. It enables double-buffered drawing,
 * applies the "explorer" visual theme and hides the focus rectangle, each through native calls on
 * the control's window handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureBlobs.Helpers
{
    internal static class ListViewHelper
    {
        private const int WM_CHANGEUISTATE = 0x127;
        /// <summary>
        /// The word parameter of WM_CHANGEUISTATE carries the action (set) in its low word and the
        /// hide-focus flag in its high word.
        /// </summary>
        private const int UIS_SET_HIDEFOCUS = 0x10001;

        public static void SetupTheme(ListView control)
        {
            // http://stackoverflow.com/questions/17084664/how-to-use-win32-to-display-a-highlight-on-a-windows-forms-datagridview-or-listvi
            NativeMethods.SendMessage(
                new HandleRef(control, control.Handle),
                NativeMethods.LVM_SETEXTENDEDLISTVIEWSTYLE,
                NativeMethods.LVS_EX_DOUBLEBUFFER,
                (IntPtr)NativeMethods.LVS_EX_DOUBLEBUFFER);
            // Reading control.Handle creates the native window if it does not exist yet, so this
            // can run before the control is first shown.
            NativeMethods.SetWindowTheme(new HandleRef(control, control.Handle), "explorer", null);
            // Sent after the theme is applied, so the dotted focus rectangle is not drawn around
            // the focused item.
            NativeMethods.SendMessage(
                new HandleRef(control, control.Handle),
                WM_CHANGEUISTATE, UIS_SET_HIDEFOCUS,
                IntPtr.Zero);
        }
    }
}
