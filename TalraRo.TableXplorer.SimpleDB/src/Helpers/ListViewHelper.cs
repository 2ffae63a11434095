/*
 * Applies native list-view styling to a ListView: double buffering, the explorer visual theme and
 * hidden focus rectangles.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.SimpleDB.Helpers {
  internal static class ListViewHelper {

    public static void Setup(ListView control) {

      // Reading Handle creates the window if it does not exist yet, so the messages have a target.
      var handle = new System.Runtime.InteropServices.HandleRef(control, control.Handle);

      // The style bit is passed as both the mask and the value, so only this extended style is
      // turned on and the others are left as they were.
      NativeMethods.SendMessage(handle, NativeMethods.LVM_SETEXTENDEDLISTVIEWSTYLE,
                                NativeMethods.LVS_EX_DOUBLEBUFFER,
                                (IntPtr) NativeMethods.LVS_EX_DOUBLEBUFFER);

      NativeMethods.SetWindowTheme(handle, "explorer", null);
      // WM_CHANGEUISTATE with MAKEWPARAM(UIS_SET, UISF_HIDEFOCUS)
      NativeMethods.SendMessage(handle, 0x0127,
                                0x10001, IntPtr.Zero);
    }
  }
}
