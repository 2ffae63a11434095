namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.ComponentModel;
    using Microsoft.ServiceBus.Messaging;

    /// <summary>
    /// Create service bus queue controller.
    /// </summary>
    internal class CreateServiceBusQueueController
    {
        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        public CreateServiceBusQueueModel Model { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateServiceBusQueueController"/> class.
        /// </summary>
        /// <param name="props">The service bus properties.</param>
        public CreateServiceBusQueueController(IServiceNamespaceProperties props)
        {
            this.Model = new CreateServiceBusQueueModel(props);
        }

        /// <summary>
        /// Creates the queue.
        /// </summary>
        /// <param name="path">The queue path.</param>
        /// <param name="ttl">Time to Live.</param>
        /// <param name="duplicateDetectionHistoryTimeWindow">Duplicate detection history time window.</param>
        /// <param name="lockDuration">Lock duration.</param>
        /// <param name="queueSize">Queue size.</param>
        /// <param name="enableDeadLettering">Enable dead lettering.</param>
        /// <param name="duplicateDetection">Duplicate detection.</param>
        /// <param name="requiresSession">True if requires session, false otherwise.</param>
        /// <param name="batched">True if batched, false otherwise.</param>
        /// <param name="callback">Callback.</param>
        public void CreateQueue(
            string path,
            TimeSpan ttl,
            TimeSpan duplicateDetectionHistoryTimeWindow,
            TimeSpan lockDuration,
            long queueSize,
            bool enableDeadLettering,
            bool duplicateDetection,
            bool requiresSession,
            bool batched,
            Action<Exception, object> callback)
        {
            var bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler((sender, e) =>
                {
                    // All queue settings go into one description. MaxSizeInMegabytes is in
                    // megabytes, so a queueSize of 1024 means 1 GB.
                    var queueDescription = new QueueDescription(path)
                    {
                        DefaultMessageTimeToLive = ttl,
                        DuplicateDetectionHistoryTimeWindow = duplicateDetectionHistoryTimeWindow,
                        LockDuration = lockDuration,
                        EnableDeadLetteringOnMessageExpiration = enableDeadLettering,
                        RequiresDuplicateDetection = duplicateDetection,
                        RequiresSession = requiresSession,
                        MaxSizeInMegabytes = queueSize,
                        EnableBatchedOperations = batched
                    };

                    // The namespace manager is created and used on the worker thread, so the
                    // service call stays off the UI thread. Any exception it throws becomes the
                    // callback's error.
                    var namespaceManager = Helpers.ServiceBusHelper.CreateNamespaceManager(this.Model.ServiceBusProperties);
                    namespaceManager.CreateQueue(queueDescription);

                    // The result is the locally built description, not one read back from the
                    // service.
                    e.Result = queueDescription;
                });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) =>
                {
                    if (e.Error == null)
                    {
                        // Queue is set only when creation succeeded.
                        this.Model.Queue = (QueueDescription)e.Result;
                    }
                    // The callback is optional. The result is passed only on success and is null
                    // when there is an error.
                    callback?.Invoke(e.Error, e.Error == null ? e.Result : null);
                });
            bgw.RunWorkerAsync();
        }
    }
}
