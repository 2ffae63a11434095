using System;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.Interop;

namespace TalraRo.TableXplorer.Common
{
    /// <summary>
    /// Shows a message-box-style prompt through TaskDialog and maps its result back to
    /// DialogResult.
    /// </summary>
    public static class TaskDialogMessageBox
    {
        public static DialogResult Show(IntPtr owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner == IntPtr.Zero ? null : new Win32Window(owner), text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (var dialog = new TaskDialog { Cancelable = true, Caption = caption, Text = (text ?? string.Empty).Replace("\\r\\n", "\r\n") })
            {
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

                switch (buttons)
                {
                    case MessageBoxButtons.OKCancel:
                        dialog.StandardButtons = TaskDialogStandardButton.Ok | TaskDialogStandardButton.Cancel;
                        break;
                    case MessageBoxButtons.RetryCancel:
                        dialog.StandardButtons = TaskDialogStandardButton.Retry | TaskDialogStandardButton.Cancel;
                        break;
                    case MessageBoxButtons.YesNo:
                        dialog.StandardButtons = TaskDialogStandardButton.Yes | TaskDialogStandardButton.No;
                        break;
                    case MessageBoxButtons.YesNoCancel:
                        dialog.StandardButtons = TaskDialogStandardButton.Yes | TaskDialogStandardButton.No | TaskDialogStandardButton.Cancel;
                        break;
                    default:
                        dialog.StandardButtons = TaskDialogStandardButton.Ok;
                        break;
                }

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

        private class Win32Window : IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}
