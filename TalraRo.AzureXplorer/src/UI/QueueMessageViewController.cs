/*
 * Builds a view model from a queue message when constructed, then shows a modal form that is
 * handed this controller, through which the form can reach that model.
 */
using TalraRo.AzureXplorer.Helpers;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services.QueueService;
using Message = TalraRo.AzureXplorer.Services.QueueService.Message;

namespace TalraRo.AzureXplorer.UI
{
    internal class QueueMessageViewController
    {
        public QueueMessageViewModel Model { get; private set; }

        public QueueMessageViewController(Message message)
        {
            Model = new QueueMessageViewModel(message);
        }

        /// <summary>
        /// The form is disposed once the modal dialog closes.
        /// </summary>
        public void ShowDialog()
        {
            // A new form is built on each call, so the dialog can be opened again.
            using (var form = new QueueMessageViewForm(this))
            {
                DialogHelper.ShowDialog(form);
            }
        }
    }
}
