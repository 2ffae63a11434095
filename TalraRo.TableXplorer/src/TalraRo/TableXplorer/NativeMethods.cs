/*
 * Imports two Windows API functions: StrCmpLogicalW compares strings with digit runs compared by
 * numeric value, and SetWindowTheme applies a visual theme to a window handle.
 */
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace TalraRo.TableXplorer
{
    static class NativeMethods
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);

        [DllImport("uxtheme.dll", CharSet = CharSet.Auto)]
        public static extern int SetWindowTheme([In] System.Runtime.InteropServices.HandleRef hWnd, [In, MarshalAs(UnmanagedType.LPWStr)] string pszSubAppName, [In, MarshalAs(UnmanagedType.LPWStr)] string pszSubIdList);
    }
}
