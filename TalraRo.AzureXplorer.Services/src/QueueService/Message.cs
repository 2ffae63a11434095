/*
 * Holds one queue message: the identifier is required and fixed at construction, the times and
 * dequeue count can be set only within the assembly, and the text stays freely writable.
 */
using System;

namespace TalraRo.AzureXplorer.Services.QueueService
{
    public class Message
    {
        public string Id { get; private set; }
        public DateTime InsertionTime { get; internal set; }
        public DateTime ExpirationTime { get; internal set; }
        public int DequeueCount { get; internal set; }
        public string Text { get; set; }
        
        public Message(string messageId)
        {
            if (string.IsNullOrEmpty(messageId))
            {
                throw new ArgumentNullException("messageId");
            }
            this.Id = messageId;
        }
    }
}
