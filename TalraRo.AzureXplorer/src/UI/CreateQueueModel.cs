/*
 * Holds the inputs of a queue-creation form: account properties fixed at construction and a Queue
 * the form can set or replace.
 */
using System.Collections.Generic;
using System.Reflection;
using TalraRo.AzureXplorer.Services.QueueService;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class CreateQueueModel
    {
        public IStorageAccountProperties AccountProperties { get; private set; }
        public Queue Queue { get; set; }
        public CreateQueueModel(IStorageAccountProperties properties)
        {
            this.AccountProperties = properties;
        }
    }
}
