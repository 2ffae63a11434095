/*
 * Shows an error box whose text is the format filled with the exception message, turning off the
 * shell's modeless windows for its duration and always restoring them.
 */
namespace TalraRo.AzureXplorer.Helpers
{
	using System;
	using System.Globalization;
	using System.Windows.Forms;
	using VSXtra.Shell;

	internal static class MessageBoxHelper
	{
		public static void ShowErrorMessage(IWin32Window owner, string format, Exception exc)
		{
			VsUIShell.EnableModeless(false);
			try
			{
				MessageBox.Show(owner, String.Format(CultureInfo.CurrentCulture, format, exc.Message), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				VsUIShell.EnableModeless(true);
			}
		}
	}
}
