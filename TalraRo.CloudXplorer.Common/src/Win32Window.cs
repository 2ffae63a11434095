/*
 * Wraps a raw handle or a HandleRef as an IWin32Window so WinForms can use it as an owner. Handle
 * prefers the raw handle and falls back to the HandleRef when the raw handle is zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Common
{
	public class Win32Window : IWin32Window
	{
		private IntPtr _Handle;
		private HandleRef _HandleRef;

		public Win32Window(IntPtr handle)
		{
			this._Handle = handle;
		}

		public Win32Window(HandleRef handle)
		{
			this._HandleRef = handle;
		}

		public IntPtr Handle
		{
			get
			{
				if (this._Handle != IntPtr.Zero)
				{
					return this._Handle;
				}
				return this._HandleRef.Handle;
			}
		}
	}
}
