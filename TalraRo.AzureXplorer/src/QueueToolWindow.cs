/*
 * A Visual Studio tool window for one storage queue. It hosts a QueueUIControl and passes each
 * toolbar command to that control. For each command ID, a method marked CommandExecMethod runs the
 * command and a method with the same ID marked CommandStatusMethod sets whether the command is
 * enabled. Init must run before the window is used, because it hands the queue to the control and
 * starts the first load.
 */
namespace TalraRo.AzureXplorer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Helpers;
    using TalraRo.AzureXplorer.Services.QueueService;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using VSXtra.Commands;
    using VSXtra.Windows;
    using Message = System.Windows.Forms.Message;

    /// <summary>
    /// The tool window we can use to view a queue and modify.
    /// </summary>
    [Guid("1BA02E99-972C-4448-9D9C-1A0474A9F6C4")]
    [ToolbarLocation(ToolbarLocation.Right)]
    [Toolbar(typeof(QueueToolWindowToolbarProvider))]
    [BitmapResourceIdAttribute(10002, 0)]
    public sealed class QueueToolWindow : ToolWindowPane<AzureXplorerPackage, QueueUIControl>, IVsStatusbarUser
    {
        public void Init(IStorageAccount account, Queue queue)
        {
            // The caption is formatted with the invariant culture from the account name and the
            // queue name.
            Caption = string.Format(
                CultureInfo.InvariantCulture,
                Resources.QueueToolWindowTitle,
                account.AccountName,
                queue.Name);
            // The control's Init creates the controller and subscribes to the model's message
            // list. The refresh must come after it, or the loaded messages would have no handler
            // to put them into rows.
            UIControl.Init(this, queue);
            UIControl.RefreshData();
        }

        protected override bool PreProcessMessage(ref Message m)
        {
            const int WM_KEYDOWN = 256;
            const int WM_SYSKEYDOWN = 260;
            const int VK_ESCAPE = 0x1B;
            // Only key-down and system-key-down messages are checked. Every other message goes
            // through the base preprocessing as usual.
            if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
            {
                if (m.WParam != IntPtr.Zero && m.WParam.ToInt32() == VK_ESCAPE)
                {
                    // For Escape, false is returned without calling the base, so the key is not
                    // treated as preprocessed and goes on through normal dispatch.
                    return false;
                }
            }

            return base.PreProcessMessage(ref m);
        }

        /// <summary>
        /// Resets the status bar.
        /// </summary>
        public int SetInfo()
        {
            // Called when the window needs to update the status bar. It only clears the status bar
            // and always reports S_OK.
            StatusBarHelper.Clear();
            return VSConstants.S_OK;
        }

        [CommandIdAttribute("D06C3952-BF20-401C-ABC4-FB01DF6CB546", 516u)]
        [CommandExecMethod]
        private void SharedAccessSignatures()
        {
            UIControl.SharedAccessSignatures();
        }

        [CommandIdAttribute("D06C3952-BF20-401C-ABC4-FB01DF6CB546", 516u)]
        [CommandStatusMethod]
        private void CanSharedAccessSignatures(OleMenuCommand command)
        {
            // The command is enabled only after the control has a controller, which means after
            // Init.
            command.Enabled = UIControl.CanSharedAccessSignatures();
        }

        [CommandIdAttribute("D06C3952-BF20-401C-ABC4-FB01DF6CB546", 514u)]
        [CommandExecMethod]
        private void RefreshData()
        {
            UIControl.RefreshData();
        }

        [CommandIdAttribute("D06C3952-BF20-401C-ABC4-FB01DF6CB546", 514u)]
        [CommandStatusMethod]
        private void CanRefreshData(OleMenuCommand command)
        {
            // Refresh is disabled while a background load is running.
            command.Enabled = UIControl.CanRefreshData();
        }

        [CommandIdAttribute("D06C3952-BF20-401C-ABC4-FB01DF6CB546", 513u)]
        [CommandExecMethod]
        private void ClearAll()
        {
            UIControl.ClearAll();
        }

        [CommandIdAttribute("D06C3952-BF20-401C-ABC4-FB01DF6CB546", 513u)]
        [CommandStatusMethod]
        private void CanClearAll(OleMenuCommand command)
        {
            // Clearing the queue is disabled while a background load is running, just like
            // refresh.
            command.Enabled = UIControl.CanClearAll();
        }

        [CommandIdAttribute("D06C3952-BF20-401C-ABC4-FB01DF6CB546", 512u)]
        [CommandExecMethod]
        private void NewMessage()
        {
            // Creating a message refreshes the list only when the controller reports that a
            // message was created.
            UIControl.CreateMessage();
        }

        [CommandIdAttribute("D06C3952-BF20-401C-ABC4-FB01DF6CB546", 515u)]
        [CommandExecMethod]
        private void ShowProperties()
        {
            UIControl.ShowProperties();
        }
    }
}
