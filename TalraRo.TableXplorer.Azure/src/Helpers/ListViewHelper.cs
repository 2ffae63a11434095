/*
 * Sends native list-view messages and sets the Explorer window theme on a WinForms ListView
 * through NativeMethods.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Helpers
{
    internal static class ListViewHelper
    {
        /// <summary>
        /// Enables Explorer styling for the list view.
        /// </summary>
        public static void Setup(ListView control)
        {
            // Reading control.Handle creates the window if needed. The HandleRef keeps the control
            // alive during the native calls.
            var reference = new System.Runtime.InteropServices.HandleRef(control, control.Handle);
            NativeMethods.SendMessage(reference, 0x1036, 0x10000, new IntPtr(0x10000));
            NativeMethods.SetWindowTheme(reference, "explorer", null);
            NativeMethods.SendMessage(reference, 0x127, 0x10001, IntPtr.Zero);
        }
    }
}
