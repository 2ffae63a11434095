/*
 * Creates a Service Bus topic on a background worker, using a namespace manager built from the
 * model's namespace properties. After success it stores the created description in the model. It
 * then reports to the caller.
 */
using System;
using System.ComponentModel;
using TalraRo.AzureXplorer.Helpers;
using Microsoft.ServiceBus.Messaging;

namespace TalraRo.AzureXplorer.UI
{
	sealed class CreateServiceBusTopicController
	{
		public CreateServiceBusTopicController(IServiceNamespaceProperties props) {
			this.Model = new CreateServiceBusTopicModel(props);
		}

		public CreateServiceBusTopicModel Model { get; private set; }

		public void CreateTopic(string path, TimeSpan ttl, TimeSpan duplicateDetectionHistoryTimeWindow, long topicSize, bool duplicateDetection, bool batched, Action<Exception, object> callback) {
			var bgWorker = new BackgroundWorker();
			bgWorker.DoWork += (sender, e) => {
				// The TopicDescription is built from the caller's arguments, and the same object
				// becomes the result.
				var topic = new TopicDescription(path) {
					DefaultMessageTimeToLive = ttl,
					DuplicateDetectionHistoryTimeWindow = duplicateDetectionHistoryTimeWindow,
					RequiresDuplicateDetection = duplicateDetection,
					MaxSizeInMegabytes = topicSize,
					EnableBatchedOperations = batched
				};
				var nsManager = ServiceBusHelper.CreateNamespaceManager(this.Model.ServiceBusProperties);
				nsManager.CreateTopic(topic);
				e.Result = topic;
			};
			bgWorker.RunWorkerCompleted += (sender, e) => {
				// The model's Topic changes only on success, so after a failure it keeps its
				// previous value.
				if (e.Error == null)
					this.Model.Topic = (TopicDescription) e.Result;
				// The callback is optional. On error its result argument is null rather than a
				// partial object.
				if (callback != null)
					callback(e.Error, e.Error == null ? e.Result : null);
			};
			bgWorker.RunWorkerAsync();
		}
	}
}
