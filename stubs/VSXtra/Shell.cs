// Stand-in for VSXtra.Shell: the shell's UI services (wait cursor, fonts, message boxes, properties window, context menus) on plain WinForms.
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using VSXtra.Package;

namespace VSXtra.Shell
{
	public static class VsUIShell
	{
		private static Form propertiesWindow;
		private static object selection;

		/// <summary>Raised when the command states should be read again (the host refreshes its menus).</summary>
		public static event EventHandler CommandUIUpdated;

		/// <summary>The object of the current selection, shown by the properties window.</summary>
		public static object SelectionObject
		{
			get { return selection; }
			set
			{
				selection = value;
				if (propertiesWindow != null && !propertiesWindow.IsDisposed)
					((PropertyGrid)propertiesWindow.Controls[0]).SelectedObject = value;
			}
		}

		/// <summary>No status bar is offered; callers skip their status text.</summary>
		public static IVsStatusbar StatusBar { get { return null; } }

		public static void SetWaitCursor()
		{
			Cursor.Current = Cursors.WaitCursor;
		}

		public static Font GetShellFont()
		{
			return SystemFonts.DialogFont;
		}

		public static void EnableModeless(bool enable)
		{
		}

		public static void UpdateCommandUI()
		{
			CommandUIUpdated?.Invoke(null, EventArgs.Empty);
		}

		public static IntPtr GetDialogOwnerHwnd()
		{
			var form = Form.ActiveForm ?? Application.OpenForms.Cast<Form>().FirstOrDefault();
			return form != null ? form.Handle : IntPtr.Zero;
		}

		/// <summary>Asks the host, through the package's menu command service, for the context menu of a tool window.</summary>
		public static void ShowContextMenu(CommandID menu, Point location, object target)
		{
			var window = target as Windows.IToolWindowPane;
			var package = window?.Frame?.OleServiceProvider as PackageBase;
			package?.MenuCommandService.ShowContextMenu(menu, location, target);
		}

		public static void ShowPropertiesWindow()
		{
			if (propertiesWindow == null || propertiesWindow.IsDisposed)
			{
				propertiesWindow = new Form { Text = "Properties", Width = 360, Height = 480, ShowInTaskbar = false };
				propertiesWindow.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill });
			}
			((PropertyGrid)propertiesWindow.Controls[0]).SelectedObject = selection;
			propertiesWindow.Show();
			propertiesWindow.Activate();
		}
	}

	public static class VsMessageBox
	{
		public const string DefaultCaption = "Azure Xplorer";

		public static DialogResult Show(string text, string caption = null, MessageBoxButtons buttons = MessageBoxButtons.OK,
			MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
		{
			return MessageBox.Show(text, caption ?? DefaultCaption, buttons, icon, defaultButton);
		}
	}
}
