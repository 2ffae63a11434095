/*
 * Writes text to the Visual Studio status bar obtained through VsUIShell. Nothing is written when
 * no status bar is available or it is frozen. Clear passes null, which is sent as an empty string.
 */
using Microsoft.VisualStudio.Shell.Interop;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Helpers {
    internal static class StatusBarHelper {

        public static void Clear() {
            SetText(null);
        }

        public static void SetText(string value) {

            IVsStatusbar statusBar = VsUIShell.StatusBar;
            if (statusBar != null) {
                int frozen;
                statusBar.IsFrozen(out frozen);

                if (frozen == 0) {
                    if (string.IsNullOrEmpty(value)) {
                        value = string.Empty;
                    }
                    statusBar.SetText(value);
                }
            }

        }
    }
}
