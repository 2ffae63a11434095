/*
 * Gives the Azure Xplorer tool window its toolbar, as the command ID 258 in the Azure Xplorer
 * command set.
 */
namespace TalraRo.AzureXplorer
{
    using System.ComponentModel.Design;
    using VSXtra.Commands;

    internal class AzureXplorerToolWindowToolbarProvider : IToolbarProvider
    {
        public CommandID CommandId
        {            
            get
            {
                // A new CommandID is built on each read, but it always carries the same set and
                // number.
                return new CommandID(
                    GuidList.guidAzureXplorerCmdSet,
                    258);
            }
        }
    }
}
