/*
 * Creates a SimpleDB domain on a background task, using the account held by the model. When the
 * task finishes, the continuation stores the name in the model only if creation succeeded, then
 * passes any exception to the callback.
 */
using System;
using System.Threading.Tasks;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
	/// <summary>
	/// Create domain controller.
	/// </summary>
	class CreateDomainController
	{
		#region Properties

		public CreateDomainModel Model { get; private set; }

		#endregion

		#region CTORS

		public CreateDomainController(IStorageAccount account)
		{
			Model = new CreateDomainModel(account);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Create domain.
		/// </summary>
		public void CreateTable(string name, Action<Exception> callback)
		{
			var account = Model.StorageAccount;
			var task = Task.Factory.StartNew(() =>
			{
				var client = StorageTableManager.GetClient(account);
				client.CreateDomain(new global::Amazon.SimpleDB.Model.CreateDomainRequest
				{
					DomainName = name
				});
			});

			// This continuation runs on the caller's synchronization context, so CreateTable needs
			// to be called where one exists. The callback receives null on success, or the task's
			// AggregateException on failure.
			task.ContinueWith(t =>
			{
				if (t.Exception == null)
				{
					Model.TableName = name;
				}

				if (callback != null)
				{
					callback(t.Exception);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		#endregion
	}
}
