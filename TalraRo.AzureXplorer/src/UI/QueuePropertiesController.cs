/*
 * Loads and saves a queue's message count, metadata and shared access policies on background
 * workers, moving the results into a QueuePropertiesModel. Each public method reports through a
 * callback with the exception, or null on success.
 */
using System;
using System.ComponentModel;
using TalraRo.AzureXplorer.Services;
using QueueService = TalraRo.AzureXplorer.Services.QueueService;
using System.Collections.Specialized;

namespace TalraRo.AzureXplorer.UI
{
	internal class QueuePropertiesController
	{
		public QueuePropertiesModel Model
		{
			get;
			private set;
		}

		public QueuePropertiesController(QueueService.Queue queue)
		{
			this.Model = new QueuePropertiesModel(queue);
		}

		public void LoadQueueData(Action<Exception> callback)
		{
			// The worker packs its results into an array in a fixed order, message count,
			// metadata, then permissions, and the completion handler unpacks them by that
			// position.
			var bw = new BackgroundWorker();

			bw.DoWork += (sender, e) =>
				{
					var queue = (QueueService.Queue)e.Argument;

					int? numOfMessages;
					var metadata = queue.GetMetadata(out numOfMessages);
					var permissions = queue.GetAcl();

					e.Result = new object[] { numOfMessages, metadata, permissions };
				};

			bw.RunWorkerCompleted += (sender, e) =>
				{
					// Error is checked first because reading Result from a failed worker throws.
					if (e.Error == null && e.Result != null)
					{
						var data = (object[])e.Result;

						var numOfMessages = data[0] as int?;
						// A null count leaves the model's current count unchanged.
						if (numOfMessages.HasValue)
						{
							Model.NumOfMessages = numOfMessages.Value;
						}

						Model.SetMetadata(data[1] as NameValueCollection);

						var permissions = data[2] as QueueService.QueuePermissions;
						if (permissions != null)
						{
							Model.SetPolicies(permissions.SharedAccessPolicies);
						}
					}

					callback(e.Error);
				};

			bw.RunWorkerAsync(this.Model.Queue);
		}

		public void SaveModel(Action<Exception> callback)
		{
			if (Model.Modified)
			{
				var bw = new BackgroundWorker();
				// The flags are read once here, so the worker and the completion handler decide
				// from the same values.
				var metadataModified = Model.MetadataModified;
				var policiesModified = Model.PoliciesModified;
				bw.DoWork += (sender, e) =>
					{
						var queue = (QueueService.Queue)e.Argument;

						if (metadataModified)
						{
							queue.SetMetadata(Model.Metadata);
						}

						if (policiesModified)
						{
							var permissions = new QueueService.QueuePermissions();
							permissions.SharedAccessPolicies.AddRange(Model.Policies);
							queue.SetAcl(permissions);
						}
					};

				bw.RunWorkerCompleted += (sender, e) =>
					{
						if (e.Error == null)
						{
							if (metadataModified)
							{
								Model.SetMetadata(Model.Metadata);
							}

							if (policiesModified)
							{
								Model.SetPolicies(Model.Policies);
							}

							// Cleared only on success, so a failed save stays pending and is
							// retried by the next call.
							Model.Modified = false;
						}

						callback(e.Error);
					};

				bw.RunWorkerAsync(this.Model.Queue);
			}
			else
			{
                // Nothing changed: the callback runs at once with null and no worker is started.
                callback(null);
			}
		}
	}
}
