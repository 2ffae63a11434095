/*
 * Applies system fonts to forms and user controls while keeping their scaling mode consistent. It
 * also shows modeless forms owned by a window handle, centred on the owner when asked, with a wait
 * cursor on the main form while showing.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Common
{
	public static class FormHelper
	{
		public static void Init(this UserControl control)
		{
			// Font scaling is switched on before the font changes so the control rescales to the
			// new font size. The finally step then sets Inherit so later scaling follows the
			// parent.
			if (control.AutoScaleMode != AutoScaleMode.Font)
				control.AutoScaleMode = AutoScaleMode.Font;

			try
			{
				control.Font = SystemFonts.IconTitleFont;
			}
			finally
			{
				if (control.AutoScaleMode != AutoScaleMode.Inherit)
					control.AutoScaleMode = AutoScaleMode.Inherit;
			}
		}

		public static void Init(this Form form)
		{
			if (form.AutoScaleMode != AutoScaleMode.Font)
				form.AutoScaleMode = AutoScaleMode.Font;

			try
			{
				form.Font = SystemFonts.DefaultFont;
			}
			finally
			{
				// The form ends on DPI scaling even if setting the font threw.
				if (form.AutoScaleMode != AutoScaleMode.Dpi)
					form.AutoScaleMode = AutoScaleMode.Dpi;
			}
		}

		public static void ShowForm(HandleRef owner, Form form)
		{
			if (form == null)
				throw new ArgumentNullException(nameof(form));

			ApplicationHelper.SetWaitCursor(true);
			try
			{
				// Centring is done by hand because the owner is passed as a handle. For an owner
				// 800 wide at Left 100 and a form 400 wide, Left becomes 100 + (800 - 400) / 2 =
				// 300.
				if (form.StartPosition == FormStartPosition.CenterParent && owner.Wrapper is Form ownerForm)
				{
					form.StartPosition = FormStartPosition.Manual;
					form.Left = ownerForm.Left + (ownerForm.Width - form.Width) / 2;
					form.Top = ownerForm.Top + (ownerForm.Height - form.Height) / 2;
				}

				// When the form closes, focus goes back to the main form.
				form.FormClosing += (sender, e) =>
				{
					ApplicationHelper.MainForm.Activate();
				};

				form.Show(new Win32Window(owner));
			}
			finally
			{
				ApplicationHelper.SetWaitCursor(false);
			}
		}
	}
}
