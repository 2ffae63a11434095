using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.AzureXplorer.Services.QueueService;

namespace TalraRo.AzureXplorer
{
    /// <summary>
    /// The queue shown by the queue tool window and the messages last peeked from it.
    /// </summary>
    internal class QueueToolWindowModel
    {
        public QueueToolWindowModel(Queue queue)
        {
            this.Queue = queue;
            this.Messages = new BindingList<Message>();
        }

        public Queue Queue { get; private set; }

        public BindingList<Message> Messages { get; private set; }

        /// <summary>
        /// Replaces the whole list and raises a single reset.
        /// </summary>
        public void SetMessages(IEnumerable<Message> messages)
        {
            this.Messages.RaiseListChangedEvents = false;
            try
            {
                this.Messages.Clear();
                foreach (var message in messages)
                {
                    this.Messages.Add(message);
                }
            }
            finally
            {
                this.Messages.RaiseListChangedEvents = true;
                this.Messages.ResetBindings();
            }
        }
    }
}
