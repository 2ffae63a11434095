namespace TalraRo.AzureXplorer
{
    using System;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using TalraRo.AzureXplorer.Services.ManagementService;
    using Microsoft.VisualStudio.Shell;

    /// <summary>
    /// Holds utility functions.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// Converts a buffer of bytes to a string.
        /// </summary>
        /// <param name="buffer">The buffer to convert.</param>
        /// <returns>The string represented by the buffer.</returns>
        public static string ByteBufferToString(byte[] buffer)
        {
            // The capacity is two hex digits per byte plus the "0x" prefix. For example, { 0x0A,
            // 0xFF } gives "0x0aff", and an empty buffer gives just "0x".
            var sb = new StringBuilder("0x", buffer.Length * 2 + 2);
            Array.ForEach(buffer, (b) =>
                sb.Append(b.ToString("x2", CultureInfo.InvariantCulture)));

            return sb.ToString();
        }

        /// <summary>
        /// Sets the theme for the specified control.
        /// </summary>
        public static void SetTheme(Control control, string theme)
        {
            // Nothing happens on systems without visual styles.
            if (VisualStyleInformation.IsSupportedByOS)
            {
                // A null or empty theme falls back to "explorer". Reading Handle creates the
                // window handle if it does not exist yet.
                NativeMethods.SetWindowTheme(new HandleRef(control, control.Handle), string.IsNullOrEmpty(theme) ? "explorer" : theme, null);
            }
        }

        /// <summary>
        /// Sets the theme for the specified window handle.
        /// </summary>
        public static void SetTheme(IntPtr hwnd, string theme)
        {
            if (VisualStyleInformation.IsSupportedByOS)
            {
                // The same fallback to "explorer" applies to a raw window handle.
                NativeMethods.SetWindowTheme(hwnd, string.IsNullOrEmpty(theme) ? "explorer" : theme, null);
            }
        }

        /// <summary>
        /// Sets the explorer theme.
        /// </summary>
        public static void SetExplorerTheme(Control control)
        {
            SetTheme(control, "explorer");
        }

        /// <summary>
        /// Sets the explorer theme.
        /// </summary>
        public static void SetExplorerTheme(IntPtr hwnd)
        {
            SetTheme(hwnd, "explorer");
        }
    }
}
