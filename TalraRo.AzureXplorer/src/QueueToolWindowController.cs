/*
 * Connects a queue tool window to its QueueToolWindowModel, passing user actions to the queue and
 * opening message, create and property dialogs.
 */
using TalraRo.AzureXplorer.Services.QueueService;
using TalraRo.AzureXplorer.UI;

namespace TalraRo.AzureXplorer
{
    internal class QueueToolWindowController
    {
        public QueueToolWindowModel Model { get; private set; }

        public QueueToolWindowController(Queue queue)
        {
            Model = new QueueToolWindowModel(queue);
        }

        public void Refresh()
        {            
            Model.SetMessages(Model.Queue.PeekMessages());            
        }

        public void ClearAll()
        {
            // The service queue is cleared before the local list; if that call throws, the list is
            // left unchanged.
            Model.Queue.Clear();
            Model.Messages.Clear();
        }

        public void ShowMessage(Message message)
        {
            var viewer = new QueueMessageViewController(message);
            viewer.ShowDialog();            
        }

        public bool CreateMessage()
        {
            var controller = new CreateMessageController(Model.Queue);
            // Returns the dialog's result so the caller can decide whether to refresh.
            return controller.ShowDialog();
        }

        public void ShowProperties()
        {
            new QueuePropertiesForm(Model.Queue).Show();
        }
    }
}
