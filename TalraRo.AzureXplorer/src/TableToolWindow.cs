/*
 * Hosts a TableUIControl inside a Visual Studio tool window and routes shell commands to it. Each
 * command id on the shared command group usually has an exec method that performs the action and a
 * status method that sets the menu item's Enabled or Checked state. Both kinds of method ask the
 * UI control, except import, export and data generation, which go to the controller the UI control
 * exposes. Init must run first: it sets the caption, tells the UI control whether the table is a
 * diagnostic log table, and optionally runs the query. The pane also gives the UI control the
 * first chance at the Escape key and at filling the status bar.
 */
namespace TalraRo.AzureXplorer
{
    using System;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Linq;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Services;
    using TalraRo.AzureXplorer.UI;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using VSXtra;
    using VSXtra.Commands;
    using VSXtra.Shell;
    using VSXtra.Windows;

    /// <summary>
    /// The table editor toolwindow
    /// </summary>
    [Guid("3415E6C9-AB73-4145-9EFC-9F425F68C525")]
    [BitmapResourceId(10000, 0)]
    [Toolbar(typeof(TableToolWindowToolbarProvider))]
    [ToolbarLocation(ToolbarLocation.Top)]
    internal sealed class TableToolWindow : ToolWindowPane<AzureXplorerPackage, TableUIControl>, IVsStatusbarUser
    {
        #region Commands

        /// <summary>
        /// The exec and status methods are paired by sharing the same group GUID and number in
        /// CommandId. This one runs the action, and CanSharedAccessSignatures below decides whether
        /// it is enabled.
        /// </summary>
        [CommandExecMethod]
        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 521)]
        private void SharedAccessSignatures()
        {
            this.UIControl.SharedAccessSignatures();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 521)]       
        [CommandStatusMethod]
        private void CanSharedAccessSignatures(OleMenuCommand command)
        {
            command.Enabled = this.UIControl.CanSharedAccessSignatures();
        }


        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 518)]
        [CommandExecMethod]
        private void Abort()
        {
            this.UIControl.Abort();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 518)]
        [CommandStatusMethod]
        private void CanAbort(OleMenuCommand command)
        {
            command.Enabled = this.UIControl.CanAbort();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 512)]
        [CommandExecMethod]
        private void AddEntity()
        {
            this.UIControl.AddEntity();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 512)]        
        [CommandStatusMethod]
        private void CanAddEntity(OleMenuCommand command)
        {
            command.Enabled = this.UIControl.CanAddEntity();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 513)]
        [CommandExecMethod]
        private void EditEntity()
        {
            this.UIControl.EditEntity();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 513)]
        [CommandStatusMethod]
        private void CanEditEntity(OleMenuCommand command)
        {            
            command.Enabled = this.UIControl.CanEditEntity();
        }

        [CommandExecMethod]
        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 516)]        
        private void ExecuteQuery()
        {
            this.UIControl.ExecuteQuery();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 516)]
        [CommandStatusMethod]
        private void CanExecuteQuery(OleMenuCommand command)
        {
            command.Enabled = this.UIControl.CanExecuteQuery();
        }
        
        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 517)]
        [CommandExecMethod]
        private void DeleteEntity()
        {
            this.UIControl.DeleteEntity();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 517)]
        [CommandStatusMethod]
        private void CanDeleteEntity(OleMenuCommand command)
        {
            command.Enabled = this.UIControl.CanDeleteEntity();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 768)]
        [CommandExecMethod]
        private void FetchMore()
        {
            this.UIControl.FetchMore();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 768)]
        [CommandStatusMethod]
        private void CanFetchMore(OleMenuCommand command)
        {
            command.Enabled = this.UIControl.CanFetchMore();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 769)]
        [CommandExecMethod]
        private void FetchAll()
        {
            this.UIControl.FetchAll();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 769)]
        [CommandStatusMethod]
        private void CanFetchAll(OleMenuCommand command)
        {
            command.Enabled = this.UIControl.CanFetchAll();
        }
        
        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 515)]
        [CommandStatusMethod]
        private void CanToggleFilter(OleMenuCommand command)
        {
            // The toggle commands report their state through Checked, so the button shows as
            // pressed while the filter pane is visible.
            command.Checked = this.UIControl.IsFilterVisible();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 515)]
        [CommandExecMethod]
        private void ToggleFilter()
        {
            this.UIControl.ToggleFilter();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 520)]
        [CommandStatusMethod]
        private void CanTogglePreview(OleMenuCommand command)
        {
            // Same pattern as the filter toggle: the checked state mirrors whether the preview is
            // currently visible.
            command.Checked = this.UIControl.IsPreviewVisible();
        }

        [CommandExecMethod]
        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 520)]
        private void TogglePreview()
        {
            this.UIControl.TogglePreview();
        }

        [CommandStatusMethod]
        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 519)]
        private void CanToggleReadonly(OleMenuCommand command)
        {
            // Reads the same ReadOnly property that ToggleReadonly flips, so the checked state
            // follows each toggle on the next status query.
            command.Checked = this.UIControl.ReadOnly;
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 519)]
        [CommandExecMethod]
        private void ToggleReadonly()
        {
            // Inverts the flag, so two executions return it to its starting value.
            this.UIControl.ReadOnly = !this.UIControl.ReadOnly;
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 592)]
        [CommandExecMethod]
        private void ExportFile()
        {
            // Unlike the table-editing commands, the file, SQL Server and data generation commands
            // go through Controller rather than calling the UI control directly.
            this.Controller.ExportFile();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 593)]
        [CommandExecMethod]
        private void ImportFile()
        {
            this.Controller.ImportFile();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 594)]
        [CommandExecMethod]
        private void ImportSqlServer()
        {
            this.Controller.ImportSqlServer();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 595)]
        [CommandExecMethod]
        private void GenerateData()
        {
            this.Controller.GenerateData();
        }

        /// <summary>
        /// Id 1024 serves both as the search box's status query here and as its exec handler in
        /// Search below.
        /// </summary>
        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 1024)]
        [CommandStatusMethod]
        private void IsSearchEnabled(OleMenuCommand command)
        {
            command.Enabled = this.UIControl.IsSearchEnabled();
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 1025)]
        [CommandExecMethod]
        private void GetSearchList(CommandContext context)
        {
            var eventArgs = context.EventArgs as OleMenuCmdEventArgs;
            // The shell supplies an out pointer when it wants the list. When that pointer is set,
            // the UI control's search list is written into it as a native VARIANT; otherwise
            // nothing is done.
            if (eventArgs.OutValue != IntPtr.Zero)
            {
                Marshal.GetNativeVariantForObject(this.UIControl.GetSearchList(), eventArgs.OutValue);
            }
        }

        [CommandId("2EDA92FD-8783-474E-BBF1-FFD74933EC8D", 1024)]
        [CommandExecMethod]
        private void Search(CommandContext context)
        {
            var eventArgs = context.EventArgs as OleMenuCmdEventArgs;
            // One command id carries both directions. A non-zero OutValue means the shell is
            // asking for the current search text, which is written back as a VARIANT. Otherwise a
            // non-null InValue holds the text the user entered, and that text becomes the current
            // search. If neither is set, the call has no effect.
            if (eventArgs.OutValue != IntPtr.Zero)
            {
                string text = this.UIControl.GetCurrentSearch();
                Marshal.GetNativeVariantForObject(text, eventArgs.OutValue);
            }
            else if (eventArgs.InValue != null)
            {
                var text = eventArgs.InValue.ToString();
                this.UIControl.SetCurrentSearch(text);
            }
        }

        #endregion

        private TableToolWindowController Controller
        {
            get
            {
                // Yields null instead of throwing when the UI control does not exist yet.
                return this.UIControl != null ? this.UIControl.Controller : null;
            }
        }

        /// <summary>
        /// Init the toolwindow
        /// </summary>
        public void Init(Common.IStorageAccount account, string tableName, bool runQuery)
        {
            // Formats the resource title with the account name as the first argument and the table
            // name as the second, using the invariant culture.
            this.Caption = string.Format(CultureInfo.InvariantCulture, Resources.TableToolWindowTitle, account.AccountName, tableName);
            // Table names treated as diagnostic log tables. The match below ignores case, so
            // "wadlogstable" also counts, and the result is passed to the UI control's Init as a
            // flag.
            var diagnosticTables = new[] { "WADDiagnosticInfrastructureLogsTable", "WADLogsTable", "WADPerformanceCountersTable", "WADWindowsEventLogsTable" };

            // Initialize the UI
            this.UIControl.Init(account, tableName, diagnosticTables.Any(x => x.Equals(tableName, StringComparison.InvariantCultureIgnoreCase)));

            // Execute the query again
            if (runQuery)
            {
                // The query runs only on request. Otherwise the window opens with the UI
                // initialised but no query executed.
                this.UIControl.ExecuteQuery();
            }
        }

        protected override bool PreProcessMessage(ref Message m)
        {
            // 0x100 and 0x101 are the Win32 WM_KEYDOWN and WM_KEYUP messages, and for both of them
            // WParam holds the virtual-key code.
            if (m.Msg == 0x100 || m.Msg == 0x101)
            {
                if (m.WParam != IntPtr.Zero)
                {
                    if (m.WParam.ToInt32() == (int)Keys.Escape)
                    {
                        // Escape goes to the UI control first. If it reports the key as handled,
                        // returning true stops further processing; otherwise the base pane handles
                        // the message. Key down and key up both arrive here, so ProcessEscapeKey
                        // runs twice for one press.
                        if (this.UIControl.ProcessEscapeKey())
                        {
                            return true;
                        }
                        else
                        {
                            return base.PreProcessMessage(ref m);
                        }
                    }
                }
            }

            return base.PreProcessMessage(ref m);
        }

        #region IVsStatusbarUser Members

        /// <summary>
        /// The shell calls this so the window can fill the status bar. The UI control does the
        /// work, and the method returns S_OK whatever happens there.
        /// </summary>
        public int SetInfo()
        {
            this.UIControl.SetStatusBar();
            return VSConstants.S_OK;
        }

        #endregion
    }
}
