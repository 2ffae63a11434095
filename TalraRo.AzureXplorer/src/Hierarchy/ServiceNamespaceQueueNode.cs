/*
 * Tree node for one Service Bus queue. It keeps the QueueDescription it was built from, and each
 * read of Selection builds a new ServiceBusQueueMetadata object from that description's current
 * values.
 */
using System;
using Microsoft.ServiceBus.Messaging;
using TalraRo.AzureXplorer.Hierarchy;
using TalraRo.AzureXplorer.Metadata;
using TalraRo.AzureXplorer.Services.ManagementService;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("Queue")]
    public sealed class ServiceNamespaceQueueNode : AzureHierarchyNode
    {
        public QueueDescription Queue { get; private set; }

        public ServiceNamespaceQueueNode(IHierarchyManager manager, QueueDescription queue)
            : base(manager, GetCaption(queue))
        {
            Queue = queue;
        }

        /// <summary>
        /// Static so it can run inside the base constructor call. A null queue throws
        /// ArgumentNullException before Path is read, and the queue path becomes the node caption.
        /// </summary>
        private static string GetCaption(QueueDescription queue)
        {
            if (queue == null)
            {
                throw new ArgumentNullException("queue");
            }
            return queue.Path;
        }

        public override object Selection
        {
            get
            {
                // Size goes from bytes to whole megabytes by integer division, so 3,145,727 bytes
                // shows as 2. MaxSize is copied unchanged because it is already in megabytes.
                return new ServiceBusQueueMetadata()
                {
                    Path = Queue.Path,
                        RequiresDuplicateDetection = Queue.RequiresDuplicateDetection,
                        RequiresSession = Queue.RequiresSession,
                        BatchedOperations = Queue.EnableBatchedOperations,
                        DeadLetteringOnMessageExpiration = Queue.EnableDeadLetteringOnMessageExpiration,
                        MaxSize = Queue.MaxSizeInMegabytes,
                        Size = Queue.SizeInBytes / (1024 * 1024),
                        MessageCount = Queue.MessageCount,
                        DuplicateDetectionHistoryTimeWindow = Queue.DuplicateDetectionHistoryTimeWindow,
                        LockDuration = Queue.LockDuration,
                        MessageTimeToLive = Queue.DefaultMessageTimeToLive
                };
            }
        }
    }
}
