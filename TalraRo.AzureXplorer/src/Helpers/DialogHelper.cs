using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Helpers
{
    /// <summary>
    /// Shows a dialog modally over the shell: the shell's modeless windows are disabled meanwhile.
    /// </summary>
    internal static class DialogHelper
    {
        public static DialogResult ShowDialog(Form form)
        {
            return ShowDialog(new Win32WindowHelper(VsUIShell.GetDialogOwnerHwnd()), form);
        }

        public static DialogResult ShowDialog(IWin32Window owner, Form form)
        {
            VsUIShell.EnableModeless(false);
            try
            {
                return owner != null && owner.Handle != System.IntPtr.Zero ? form.ShowDialog(owner) : form.ShowDialog();
            }
            finally
            {
                VsUIShell.EnableModeless(true);
            }
        }
    }
}
