using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Common
{
    /// <summary>
    /// Holds the main form set by Initialize (from MainForm.OnHandleCreated); dialogs are owned by
    /// it and the cursor setters act on it.
    /// </summary>
    public static class ApplicationHelper
    {
        public static void Initialize(Form mainForm)
        {
            MainForm = mainForm;
        }

        public static Form MainForm { get; private set; }

        public static IWin32Window Owner
        {
            get { return MainForm; }
        }

        public static HandleRef HandleRef
        {
            get { return new HandleRef(MainForm, MainForm.Handle); }
        }

        /// <summary>
        /// An MDI child hands on the main form, so its dialogs are owned by the main window.
        /// </summary>
        public static IWin32Window GetOwner(this Form form)
        {
            return form == null || form.IsMdiChild ? Owner : form;
        }

        public static void SetWaitCursor(bool wait)
        {
            var waitCursor = MainForm as IWaitCursor;
            if (waitCursor != null)
            {
                waitCursor.SetWaitCursor(wait);
            }
            else if (MainForm != null)
            {
                MainForm.Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
            }
        }

        public static void SetAppWaitCursor(bool wait)
        {
            SetAppWaitCursor(MainForm, wait);
        }

        public static void SetAppWaitCursor(Form form, bool wait)
        {
            var waitCursor = form as IWaitCursor;
            if (waitCursor != null)
            {
                waitCursor.SetAppWaitCursor(wait);
            }
            else if (form != null)
            {
                form.Cursor = wait ? Cursors.AppStarting : Cursors.Default;
            }
        }
    }
}
