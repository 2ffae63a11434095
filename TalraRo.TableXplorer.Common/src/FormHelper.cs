using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Common
{
    public static class FormHelper
    {
        /// <summary>
        /// Shows a modeless form owned by the given window, centred on it when it asks for
        /// CenterParent; focus returns to the main window when the form closes.
        /// </summary>
        public static void ShowForm(HandleRef owner, Form form)
        {
            if (form == null)
            {
                throw new ArgumentNullException("form");
            }

            ApplicationHelper.SetWaitCursor(true);
            try
            {
                var ownerForm = owner.Wrapper as Form;
                if (form.StartPosition == FormStartPosition.CenterParent && ownerForm != null)
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Left = ownerForm.Left + (ownerForm.Width - form.Width) / 2;
                    form.Top = ownerForm.Top + (ownerForm.Height - form.Height) / 2;
                }

                form.FormClosing += (sender, e) =>
                {
                    if (ApplicationHelper.MainForm != null)
                    {
                        ApplicationHelper.MainForm.Activate();
                    }
                };

                if (ownerForm != null)
                {
                    form.Show(ownerForm);
                }
                else
                {
                    form.Show();
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
