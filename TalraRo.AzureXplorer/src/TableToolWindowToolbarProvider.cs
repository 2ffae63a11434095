/*
 * Identifies the table tool window's toolbar as command id 257 in that window's command set.
 */
using Microsoft.VisualStudio.Shell.Interop;
using VSXtra.Commands;

namespace TalraRo.AzureXplorer
{
    class TableToolWindowToolbarProvider : IToolbarProvider
    {
        public System.ComponentModel.Design.CommandID CommandId
        {
            get
            {
                // Builds a new CommandID on each read.
                return new System.ComponentModel.Design.CommandID(GuidList.guidTableToolWindowCmdSet, 257);
            }
        }
    }
}
