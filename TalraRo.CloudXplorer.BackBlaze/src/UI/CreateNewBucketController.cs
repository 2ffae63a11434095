/*
 * Creates a bucket on a thread-pool thread, then announces the new bucket through the notification
 * manager.
 */
using System;
using System.Threading.Tasks;

using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
	internal class CreateNewBucketController
	{
		public CreateNewBucketModel Model { get; private set; }

		public CreateNewBucketController(ICloudItem parent)
		{
			Model = new CreateNewBucketModel(parent);
		}

		public Task CreateAsync(string name, bool isPublic)
		{
			// The cast runs before Task.Run, so a parent that is not an account item throws to the
			// caller directly.
			var parent = (AccountItem)Model.Parent;
			return Task.Run(async () =>
			{
				B2Bucket bucket = await new BackBlazeStorage(parent.StorageAccount).CreateBucketAsync(name, isPublic);
				NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BucketItem(bucket));
			});
		}
	}
}
