/*
 * Carries the text and time-to-live for a new queue message, together with the Queue it targets;
 * the queue is fixed by the constructor, while the text and lifetime stay settable.
 */
namespace TalraRo.AzureXplorer.UI
{
    using System;
    using TalraRo.AzureXplorer.Services.QueueService;

    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    internal class CreateMessageModel
    {
        public string MessageText { get; set; }
        public TimeSpan TimeToLive { get; set; }

        public Queue Queue { get; private set; }

        public CreateMessageModel(Queue queue)
        {
            this.Queue = queue;
        }
    }
}
