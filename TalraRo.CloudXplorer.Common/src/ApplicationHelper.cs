/*
 * Stores the main window handle given to Initialize and exposes the first open form as owner,
 * handle pair and cursor target, so that dialogs and shell calls can be parented to the main
 * window without passing it around.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Common
{
	public static class ApplicationHelper
	{
		private static IntPtr hwnd;

		public static void Initialize(IntPtr hwnd)
		{
			ApplicationHelper.hwnd = hwnd;
		}

		public static IntPtr Handle
		{
			get { return ApplicationHelper.hwnd; }
		}

		public static IWin32Window Owner
		{
			get
			{
				return MainForm;
			}
		}

		public static HandleRef HandleRef
		{
			get { return new HandleRef(MainForm, hwnd); }
		}

		public static Form MainForm
		{
			get
			{
				// This needs at least one open form, because the first entry of the open forms
				// collection is taken.
				return Application.OpenForms[0];
			}
		}

		public static void SetAppStartingCursor(bool wait)
		{
			MainForm.Cursor = wait ? Cursors.AppStarting : Cursors.Default;
		}

		public static void SetWaitCursor(bool wait)
		{
			MainForm.Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
		}
	}
}
