/*
 * Creates a Service Bus subscription under the model's topic without blocking the caller.
 * CreateSubscription builds the description and calls the namespace manager inside a
 * BackgroundWorker. On completion, the new description is stored on Model.Subscription only if no
 * error occurred, and the optional callback receives either the exception or the result.
 */
using System;
using System.ComponentModel;
using TalraRo.AzureXplorer.Helpers;
using Microsoft.ServiceBus.Messaging;

namespace TalraRo.AzureXplorer.UI
{
    internal class CreateServiceBusSubscriptionController
    {
        public CreateServiceBusSubscriptionModel Model
        {
            get;
            private set;
        }

        public CreateServiceBusSubscriptionController(IServiceNamespaceProperties props, TopicDescription topic)
        {
            Model = new CreateServiceBusSubscriptionModel(props, topic);
        }

        public void CreateSubscription(string name, TimeSpan ttl, TimeSpan lockDuration, bool enableDeadLettering, bool enableDeadLetteringFilter, bool requiresSession, bool batched, Action<Exception, object> callback)
        {
            // The topic is read once here, before the worker starts, and the background code uses
            // that captured value.
            var topic = Model.Topic;

            var worker = new BackgroundWorker();
            // DoWork runs on a thread-pool thread. Any exception thrown here is caught by
            // BackgroundWorker and shows up as e.Error in RunWorkerCompleted.
            worker.DoWork += (sender, e) =>
            {
                var subscription = new SubscriptionDescription(topic.Path, name)
                {
                    DefaultMessageTimeToLive = ttl,
                    LockDuration = lockDuration,
                    EnableDeadLetteringOnMessageExpiration = enableDeadLettering,
                    EnableDeadLetteringOnFilterEvaluationExceptions = enableDeadLetteringFilter,
                    RequiresSession = requiresSession,
                    EnableBatchedOperations = batched,
                };

                var manager = ServiceBusHelper.CreateNamespaceManager(Model.ServiceBusProperties);
                manager.CreateSubscription(subscription);
                e.Result = subscription;
            };

            // When the call was started from the UI thread, this handler runs back on that thread,
            // so the model and callback are updated there.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // e.Result throws when e.Error is set, so the result is read only after checking
                // for an error.
                if (e.Error == null)
                {
                    Model.Subscription = (SubscriptionDescription)e.Result;
                }

                if (callback != null)
                {
                    // On failure the callback gets the exception and null. On success it gets null
                    // and the created SubscriptionDescription.
                    callback(e.Error, e.Error != null ? null : e.Result);
                }
            };

            worker.RunWorkerAsync();
        }
    }
}
