namespace TalraRo.AzureXplorer.UI
{
    using System.Reflection;
    using TalraRo.AzureXplorer.Helpers;
    using TalraRo.AzureXplorer.Services.QueueService;

    /// <summary>
    /// Queue message view model.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "properties renaming")]
    internal class QueueMessageViewModel
    {
        /// <summary>
        /// Gets the queue message.
        /// </summary>
        /// <value>The queue message.</value>
        public Message Message { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueMessageViewModel"/> class.
        /// </summary>
        /// <param name="message">The queue message.</param>
        public QueueMessageViewModel(Message message)
        {
            // The message is held as given. MessageText reads through to it, so a null message
            // throws when MessageText is read.
            this.Message = message;
        }

        /// <summary>
        /// Gets the message text.
        /// </summary>
        /// <value>The message text.</value>
        public string MessageText =>
            this.Message.Text;
    }
}
