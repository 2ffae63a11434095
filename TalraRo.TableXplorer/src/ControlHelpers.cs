using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

internal static class ControlHelpers {
    /// <summary>
    /// Catch blocks can call this to rethrow these runtime failures instead of handling them, since
    /// the process state may no longer be usable.
    /// </summary>
    public static bool IsFatalException(Exception exception) {
        return exception is ThreadAbortException || exception is StackOverflowException || exception is OutOfMemoryException || exception is ExecutionEngineException || exception is AccessViolationException;
    }
    public static void SetCueBanner(Control control, string themeName) {
        if (VisualStyleInformation.IsSupportedByOS) {
            // An empty or null theme name falls back to the same default as SetDefaultCueBanner;
            // the theme is applied only when the OS supports visual styles.
            NativeMethods.SetWindowTheme(new HandleRef(control, control.Handle), string.IsNullOrEmpty(themeName) ? StringDecryptor.DecodeString(93864992) : themeName, null);
        }
    }
    public static void SetDefaultCueBanner(Control control) {
        SetCueBanner(control, StringDecryptor.DecodeString(93864992));
    }
    public static string TrimBrackets(string name) {
        // Trim strips every leading and trailing bracket, not just one pair: "[dbo]" gives "dbo",
        // "[[a]]" gives "a", and inner brackets are kept.
        return name.Trim('[', ']');
    }
}
