/*
 * Wraps a SQL Azure server in a model and resets its administrator password on a BackgroundWorker
 * thread. The outcome goes to a callback that receives null on success or the exception the reset
 * threw.
 */
using System;
using System.ComponentModel;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
	internal class ChangeSqlServerPasswordController
	{
		public ChangeSqlServerPasswordModel Model { get; private set; }

		public ChangeSqlServerPasswordController(SqlAzureServer server)
		{
			Model = new ChangeSqlServerPasswordModel(server);
		}

		public void ResetPassword(string newPassword, Action<Exception> callback)
		{
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler(
				(sender, e) =>
					{
						Model.Server.ResetAdministratorPassword(newPassword);
					});

			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
				(sender, e) =>
					{
						if (callback != null)
						{
							// e.Error is null when ResetAdministratorPassword returned normally. A
							// null callback means the result is simply dropped.
							callback(e.Error);
						}
					});

			worker.RunWorkerAsync();
		}
	}
}
