using System;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Helpers
{
    /// <summary>
    /// Raises ClipboardChanged when the system clipboard changes, listening on the window whose
    /// handle it is assigned.
    /// </summary>
    internal class ClipboardChangeNotifier : NativeWindow
    {
        private const int WM_CLIPBOARDUPDATE = 0x031D;
        private bool listening;

        public event EventHandler ClipboardChanged;

        public void Install()
        {
            listening = NativeMethods.AddClipboardFormatListener(Handle);
        }

        public void Uninstall()
        {
            if (listening)
            {
                NativeMethods.RemoveClipboardFormatListener(Handle);
                listening = false;
            }
            ReleaseHandle();
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_CLIPBOARDUPDATE && ClipboardChanged != null)
            {
                ClipboardChanged(this, EventArgs.Empty);
            }
            base.WndProc(ref m);
        }
    }
}
