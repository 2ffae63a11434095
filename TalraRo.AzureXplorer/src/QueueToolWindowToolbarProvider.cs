namespace TalraRo.AzureXplorer
{
    using System.ComponentModel.Design;
    using VSXtra.Commands;

    internal class QueueToolWindowToolbarProvider : IToolbarProvider
    {
        public CommandID CommandId
        {
            get
            {
                // The queue window toolbar is identified by the queue command set and id 257.
                return new CommandID(
                    GuidList.guidQueueToolWindowCmdSet,
                    257);
            }
        }
    }
}
