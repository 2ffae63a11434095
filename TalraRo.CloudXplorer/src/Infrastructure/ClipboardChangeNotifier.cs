using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Infrastructure
{
    /// <summary>
    /// Raises ClipboardChanged whenever the system clipboard changes, through a clipboard format
    /// listener window created as a child of the main window.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class ClipboardChangeNotifier : NativeWindow, IDisposable
    {
        private bool listening;

        public event EventHandler ClipboardChanged;

        public void Install(IntPtr hwnd)
        {
            if (this.Handle == IntPtr.Zero)
            {
                this.CreateHandle(new CreateParams { Caption = string.Empty, Parent = hwnd });
            }

            this.listening = NativeMethods.AddClipboardFormatListener(this.Handle);
        }

        public void Dispose()
        {
            if (this.Handle != IntPtr.Zero)
            {
                if (this.listening)
                {
                    NativeMethods.RemoveClipboardFormatListener(this.Handle);
                    this.listening = false;
                }

                // The window is a child of the main window and goes with it.
                this.ReleaseHandle();
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_CLIPBOARDUPDATE)
            {
                this.ClipboardChanged?.Invoke(this, EventArgs.Empty);
            }

            base.WndProc(ref m);
        }
    }
}
