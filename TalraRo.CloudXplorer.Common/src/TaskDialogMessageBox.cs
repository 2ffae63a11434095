/*
 * Shows a message through the TaskDialog wrapper, taking the same arguments and returning the same
 * result type as MessageBox.Show. It maps the icon, the button set and the clicked button between
 * the two APIs.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Interop;

namespace TalraRo.CloudXplorer.Common
{
	public static class TaskDialogMessageBox
	{
		public static DialogResult Show(IWin32Window owner,
			string query, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// Literal backslash-r-backslash-n sequences in the text become real line breaks, and
			// null text is shown as empty.
			using (var dialog = new TaskDialog { Cancelable = true, Caption = title, Text = (query ?? string.Empty).Replace("\\r\\n", "\r\n") })
			{
				// Hand, Stop, Asterisk and Exclamation share values with the listed icons and map
				// the same way. None and any other value leave the icon unset.
				switch (icon)
				{
					case MessageBoxIcon.Error:
						dialog.Icon = TaskDialogStandardIcon.Error;
						break;
					case MessageBoxIcon.Information:
						dialog.Icon = TaskDialogStandardIcon.Information;
						break;
					case MessageBoxIcon.Question:
						dialog.Icon = TaskDialogStandardIcon.Question;
						break;
					case MessageBoxIcon.Warning:
						dialog.Icon = TaskDialogStandardIcon.Warning;
						break;
				}

				// Button sets not handled below, such as AbortRetryIgnore, leave no standard
				// buttons.
				dialog.StandardButtons = TaskDialogStandardButton.None;
				if (buttons == MessageBoxButtons.OK)
				{
					dialog.StandardButtons = TaskDialogStandardButton.Ok;
				}
				else if (buttons == MessageBoxButtons.OKCancel)
				{
					dialog.StandardButtons = TaskDialogStandardButton.Ok | TaskDialogStandardButton.Cancel;
				}
				else if (buttons == MessageBoxButtons.RetryCancel)
				{
					dialog.StandardButtons = TaskDialogStandardButton.Cancel | TaskDialogStandardButton.Retry;
				}
				else if (buttons == MessageBoxButtons.YesNo)
				{
					dialog.StandardButtons = TaskDialogStandardButton.Yes | TaskDialogStandardButton.No;
				}
				else if (buttons == MessageBoxButtons.YesNoCancel)
				{
					dialog.StandardButtons = TaskDialogStandardButton.Yes | TaskDialogStandardButton.No | TaskDialogStandardButton.Cancel;
				}

				// Cancel, and any result not listed, becomes DialogResult.Cancel.
				switch (dialog.Show(owner))
				{
					case TaskDialogResult.No:
						return DialogResult.No;
					case TaskDialogResult.Ok:
						return DialogResult.OK;
					case TaskDialogResult.Retry:
						return DialogResult.Retry;
					case TaskDialogResult.Yes:
						return DialogResult.Yes;
					default:
						return DialogResult.Cancel;
				}
			}
		}
	}
}
