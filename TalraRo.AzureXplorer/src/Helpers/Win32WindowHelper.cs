using System;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Helpers
{
    /// <summary>
    /// Wraps a raw window handle as a dialog owner.
    /// </summary>
    internal class Win32WindowHelper : IWin32Window
    {
        public Win32WindowHelper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
