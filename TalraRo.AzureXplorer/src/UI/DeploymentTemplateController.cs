/*
 * Runs deployment management commands for one hosted service slot, each on a BackgroundWorker, and
 * reports completion with an exception or null. Short operations finish when the service returns a
 * request id. Long-running ones poll the operation status every ten seconds until it leaves
 * InProgress or Shutdown is called, then apply a success action to the model. Before a create,
 * PrepareCreateDeployment can download a configuration blob and upload a local package into an
 * axdeploy container in the subscription's first storage account. The package blob passed to
 * create or upgrade is deleted if that call throws or the operation succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.ManagementService;
using System.ComponentModel;
using System.IO;
using TalraRo.AzureXplorer.Services.BlobService;
using System.Text.RegularExpressions;
using System.Globalization;
using TalraRo.AzureXplorer.Helpers;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer.UI
{
	internal class DeploymentTemplateController
	{
		/// <summary>
		/// Container that holds uploaded packages. It is found by an ordinal case-insensitive name
		/// match and created when missing.
		/// </summary>
		private const string DeploymentContainerName = "axdeploy";

		public DeploymentTemplateController(ISubscriptionProperties subscription, HostedService hostedService, DeploymentSlot slot)
		{
			Model = new DeploymentTemplateModel(subscription, hostedService, slot);
		}

		public DeploymentTemplateModel Model { get; private set; }

		/// <summary>
		/// Volatile because Shutdown sets it from the caller's thread while polling loops read it
		/// on worker threads.
		/// </summary>
		private volatile bool ShouldShutdown = false;
		/// <summary>
		/// Milliseconds between status polls, so a long-running operation is first checked ten
		/// seconds after it is submitted.
		/// </summary>
		private const int PollingInterval = 10000;

		/// <summary>
		/// Only stops polling loops; the operation already submitted to the service keeps running.
		/// A stopped loop leaves no result, so the completion handler passes a null error and runs
		/// no success action.
		/// </summary>
		public void Shutdown()
		{
			this.ShouldShutdown = true;
		}

		#region Management methods

		/// <summary>
		/// method runs on a worker thread and returns a request id. successCallback runs only when
		/// there is no error and the id is non-empty. callback is invoked in every case without a
		/// null check, so it must not be null.
		/// </summary>
		private void ExecuteOperation(Func<string> method, Action successCallback, Action<Exception> callback)
		{
			BackgroundWorker worker = new BackgroundWorker();

			worker.DoWork += new DoWorkEventHandler(
				(sender, e) =>
					{
						e.Result = method();
					});

			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
				(sender, e) =>
					{
						Exception error = e.Error;
						
						if (error == null && e.Result != null)
						{
							string requestId = (string)e.Result;
							if (!string.IsNullOrEmpty(requestId) && successCallback != null)
							{
								successCallback();
							}
						}

						callback(error);
					});

			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Submits the operation, then sleeps and polls GetOperationStatus until the status is no
		/// longer InProgress. An empty request id or a shutdown ends the work with no result, which
		/// the completion handler reports as a null error without running successCallback.
		/// </summary>
		private void ExecuteLongRunningOperation(Func<string> method, Action successCallback, Action<Exception> callback)
		{
			BackgroundWorker worker = new BackgroundWorker();

			worker.DoWork += new DoWorkEventHandler(
				(sender, e) =>
					{
						string requestId = method();
						if (!string.IsNullOrEmpty(requestId))
						{
							while (!ShouldShutdown)
							{
								System.Threading.Thread.Sleep(PollingInterval);

								// Checked again after the sleep, so a Shutdown during the
								// ten-second wait skips the final status call.
								if (ShouldShutdown)
								{
									return;
								}

								AsyncOperationStatus operationStatus = Model.HostedService.GetOperationStatus(requestId);
								// A null status is stored as the result as well, and the
								// completion handler treats it like no result at all.
								if (operationStatus == null || operationStatus.Status != OperationStatus.InProgress)
								{
									e.Result = operationStatus;
									return;
								}
							}
						}
					});

			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
				(sender, e) =>
					{
						Exception error = e.Error;
						
						if (error == null && e.Result != null)
						{
							AsyncOperationStatus operationStatus = (AsyncOperationStatus)e.Result;
							if (operationStatus.Status == OperationStatus.Succeeded)
							{
								if (successCallback != null)
								{
									successCallback();
								}
							}
							else
							{
								// Any finished status other than Succeeded becomes an error
								// carrying the service's error message.
								error = new ApplicationException(operationStatus.Error.ErrorMessage);
							}
						}
						
						callback(error);
					});

			worker.RunWorkerAsync();
		}

		public void RebootRoleInstance(Action<Exception> callback, params object[] args)
		{
			// args[0] is the role instance name. A missing argument throws on the calling thread
			// before any worker starts.
			string roleInstance = args[0].ToString();
			ExecuteOperation(
				() => Model.Deployment.Reboot(roleInstance),
				null, callback);
		}

		public void ReimageRoleInstance(Action<Exception> callback, params object[] args)
		{
			string roleInstance = args[0].ToString();
			ExecuteOperation(
				() => Model.Deployment.Reimage(roleInstance),
				null, callback);
		}

		public void SuspendDeployment(Action<Exception> callback, params object[] args)
		{
			// On success the cached deployment is marked Suspending locally rather than fetched
			// again.
			ExecuteLongRunningOperation(
				() => Model.Deployment.Suspend(),
				() => Model.Deployment.Status = DeploymentStatus.Suspending,
				callback);
		}

		/// <summary>
		/// Best-effort cleanup: a null blob is ignored and any exception from Delete is swallowed.
		/// </summary>
		private void DeleteDeploymentBlob(Blob blob)
		{
			if (blob != null)
			{
				try
				{
					blob.Delete();
				}
				catch (Exception)
				{
					// We must not fail because the blob deletion is not critical to the application's stability.
				}
			}
		}

		/// <summary>
		/// Expects args in this order: name, label, package URL, configuration text, package Blob,
		/// auto-start flag. A wrong type fails the cast here, before any worker starts.
		/// </summary>
		public void CreateDeployment(Action<Exception> callback, params object[] args)
		{
			string deploymentName = args[0].ToString();
			string deploymentLabel = args[1].ToString();
			string packageUrl = args[2].ToString();
			string config = args[3].ToString();
			Blob blob = (Blob)args[4];
			bool autoStart = (bool)args[5];

			// On success the blob deletion is queued to the thread pool, so the completion handler
			// does not wait on a storage call.
			ExecuteLongRunningOperation(
				() =>
				{
					try
					{
						return Model.HostedService.CreateDeployment(deploymentName, deploymentLabel, packageUrl, config, Model.Slot, autoStart);
					}
					catch (Exception)
					{
						// If the create request itself throws, the package is removed before the
						// error reaches the callback.
						DeleteDeploymentBlob(blob);
						throw;
					}
				},
				() => System.Threading.ThreadPool.QueueUserWorkItem(state => DeleteDeploymentBlob((Blob)state), blob),
				callback);
		}

		public void UpgradeDeployment(Action<Exception> callback, params object[] args)
		{
			string deploymentLabel = args[0].ToString();
			string packageUrl = args[1].ToString();
			string config = args[2].ToString();
			Blob blob = (Blob)args[3];
			// The role name is cast, not converted with ToString, so a null value passes through
			// to Upgrade.
			string roleName = (string) args[4];
			
			ExecuteLongRunningOperation(
				() =>
				{
					try
					{
						return Model.Deployment.Upgrade(deploymentLabel, packageUrl, config, roleName);
					}
					catch (Exception)
					{
						DeleteDeploymentBlob(blob);
						throw;
					}
				},
				() => System.Threading.ThreadPool.QueueUserWorkItem(state => DeleteDeploymentBlob((Blob)state), blob),
				callback);
		}

		public void SwapDeployment(Action<Exception> callback, params object[] args)
		{
			// args[0] is the other deployment. No success action runs here, so the model keeps its
			// old state until RefreshDeployment runs.
			Deployment deployment = (Deployment)args[0];
			ExecuteLongRunningOperation(
				() => Model.Deployment.Swap(deployment),
				null,
				callback);
		}

		public void ResumeDeployment(Action<Exception> callback, params object[] args)
		{
			ExecuteLongRunningOperation(
				() => Model.Deployment.Resume(),
				() => Model.Deployment.Status = DeploymentStatus.Running,
				callback);
		}

		public void RollbackDeployment(Action<Exception> callback, params object[] args)
		{
			ExecuteLongRunningOperation(
				() => Model.Deployment.Rollback(),
				null,
				callback);
		}

		public void DeleteDeployment(Action<Exception> callback, params object[] args)
		{
			ExecuteLongRunningOperation(
				() => Model.Deployment.Delete(),
				() => Model.Deployment = null,
				callback);
		}

		public void ConfigureDeployment(Action<Exception> callback, params object[] args)
		{
			// The new configuration text is copied into the model only after the operation
			// succeeds.
			string config = args[0].ToString();
			ExecuteLongRunningOperation(
				() => Model.Deployment.Configure(config),
				() => Model.Deployment.Configuration = config,
				callback);
		}

		/// <summary>
		/// Fetches the deployment in the model's slot and replaces Model.Deployment on success; on
		/// error the old value is kept. args is not read.
		/// </summary>
		public void RefreshDeployment(Action<Exception> callback, params object[] args)
		{
			BackgroundWorker worker = new BackgroundWorker();

			worker.DoWork += new DoWorkEventHandler(
				(sender, e) =>
					{
						e.Result = Model.HostedService.GetDeployment(Model.Slot);
					});

			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
				(sender, e) =>
					{
						if (e.Error == null)
						{
							Model.Deployment = (Deployment) e.Result;
						}
						callback(e.Error);
					});

			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Stages report progress 0 with a status text, and the upload reports a byte-based
		/// percentage. callback receives the error and whether the worker ended cancelled, which
		/// happens when LoadConfig or UploadPackage returns false.
		/// </summary>
		public void PrepareCreateDeployment(string packagePath, string configUrl, Action<Exception, bool> callback, Action<int> progressCallback)
		{
			BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
			if (progressCallback != null)
			{
				worker.ProgressChanged += new ProgressChangedEventHandler((sender, e) => progressCallback(e.ProgressPercentage));
			}

			worker.DoWork += new DoWorkEventHandler(
				(sender, e) =>
					{
						worker.ReportProgress(0, Resources.RetrievingStorageAccounts);

						SubscriptionStorageAccountService service = new SubscriptionStorageAccountService(Model.Subscription);
						IEnumerable<SubscriptionStorageAccount> accounts = service.List();
						// At least one storage account is required, and the package always goes to
						// the first one listed.
						if (accounts == null || !accounts.Any())
						{
							throw new ApplicationException(Resources.NoStorageAccountsFound);
						}

						if (!string.IsNullOrEmpty(configUrl))
						{
							// Load the configuration from the specified URL
							var system = accounts.ToList();
							var account = system.FirstOrDefault(acc =>
								{
									Match match = Regex.Match(configUrl, @"((http|https)://)*(?<account>[^/\r\n\.]+)\.blob\.core\.windows\.net.*");
									return match.Success && match.Groups["account"].Success && string.Compare(match.Groups["account"].Value, acc.Name, StringComparison.OrdinalIgnoreCase) == 0;
								});

							if (account == null)
							{
								throw new ApplicationException(Resources.CannotFindConfiguration);
							}

							// The configuration is loaded before any upload, so a failure here has
							// nothing to roll back.
							if (!LoadConfig(worker, account, configUrl))
							{
								e.Cancel = true;
								return;
							}
						}

						if (!string.IsNullOrEmpty(packagePath))
						{
							// Upload the package from a local file
							try
							{
								if (!UploadPackage(packagePath, accounts.First(), worker))
								{
									Rollback();
									e.Cancel = true;
									return;
								}
							}
							catch (Exception)
							{
								// Rollback only deletes a blob already recorded in the model,
								// which UploadPackage does after Put returns.
								Rollback();
								throw;
							}
						}
					});

			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
				(sender, e) => callback(e.Error, e.Cancelled));

			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Deletes the recorded package blob. Delete errors are ignored unless ExceptionHelper
		/// judges them critical, in which case they are rethrown.
		/// </summary>
		private void Rollback()
		{
			if (Model.PackageContainer != null && Model.PackageBlob != null)
			{
				try
				{
					Model.PackageBlob.Delete();
				}
				catch (Exception exc)
				{
					if (ExceptionHelper.IsExceptionCritical(exc))
					{
						throw;
					}
				}
			}
		}

		private static Container GetDeploymentContainer(IStorageAccount account)
		{
			BlobStorage blobStorage = new BlobStorage(account);
			// Containers are listed by name prefix, then an exact case-insensitive match is
			// picked; if none matches, the container is created.
			Container container = blobStorage.ListContainers(DeploymentContainerName).FirstOrDefault(x => DeploymentContainerName.Equals(x.Name, StringComparison.OrdinalIgnoreCase));
			return container ?? CreateDeploymentContainer(account);
		}

		private static Container CreateDeploymentContainer(IStorageAccount account)
		{
			BlobStorage blobStorage = new BlobStorage(account);
			return blobStorage.CreateContainer(DeploymentContainerName);
		}

		private string CreateRandomBlobName(string packageName)
		{
			// For a package file "app.cspkg" this gives "app.cspkg_" plus the lowercased slot
			// name, a dash and a lowercase GUID, so each upload gets a distinct name.
			return string.Format(CultureInfo.InvariantCulture, "{0}_{1}-{2}", packageName, Model.Slot.ToString().ToLowerInvariant(), Guid.NewGuid().ToString().ToLowerInvariant());
		}

		private static KeyValuePair<string, string> GetAccountKeys(SubscriptionStorageAccount account)
		{
			KeyValuePair<string, string> keys = account.GetKeys();
			// Fails only when both keys are empty. Callers use Key unless it is null, then fall
			// back to Value.
			if (string.IsNullOrEmpty(keys.Key) && string.IsNullOrEmpty(keys.Value))
			{
				throw new ApplicationException(Resources.CannotRetrieveAccountKeys);
			}

			return keys;
		}

		private bool UploadPackage(string packagePath, SubscriptionStorageAccount account, BackgroundWorker worker)
		{
			worker.ReportProgress(0, Resources.RetrievingAccountKeys);

			KeyValuePair<string, string> keys = GetAccountKeys(account);

			worker.ReportProgress(0, Resources.CreatingContainer);

			Model.PackageContainer = GetDeploymentContainer(new StorageAccount(account.Name, keys.Key ?? keys.Value) { Retries = 1 });
			if (worker.CancellationPending)
			{
				return false;
			}

			Blob blob = Model.PackageContainer.GetBlobReference(BlobType.BlockBlob, CreateRandomBlobName(Path.GetFileName(packagePath)));
			worker.ReportProgress(0, Resources.UploadingPackage);

			blob.Put(packagePath, false,
				bytesSoFar =>
				{
					if (blob.Properties.Length > 0)
					{
						// The percentage is bytes sent times 100 over the blob length; 2,500,000
						// of 10,000,000 bytes reports 25. The guard skips a zero length, and the
						// cancellation flag is returned to Put.
						worker.ReportProgress((int)((double)bytesSoFar * 100 / blob.Properties.Length));
					}
					return worker.CancellationPending;
				});

			// Stored before the cancellation check because Rollback deletes whatever blob the
			// model records.
			Model.PackageBlob = blob;
			Model.PackageUrl = blob.Uri;

			// A cancel that came as Put finished rolls the uploaded blob back.
			if (worker.CancellationPending)
			{
				return false;
			}

			return true;
		}

		private bool LoadConfig(BackgroundWorker worker, SubscriptionStorageAccount account, string configUrl)
		{
			worker.ReportProgress(0, Resources.RetrievingAccountKeys);

			KeyValuePair<string, string> keys = GetAccountKeys(account);

			// Key retrieval sits outside this try, so its ApplicationException reaches the caller
			// without being wrapped.
			try
			{
				if (worker.CancellationPending)
				{
					return false;
				}

				worker.ReportProgress(0, Resources.DownloadingConfiguration);

				using (MemoryStream stream = new MemoryStream(4096))
				{
					// The configUrl may lack the http/https protocol part
					if (!configUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !configUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
					{
						configUrl = "http://" + configUrl;
					}

					Blob.Get(new StorageAccount(account.Name, keys.Key ?? keys.Value), configUrl, stream);

					// Rewinds after the download so the reader starts from the first byte written.
					stream.Seek(0, SeekOrigin.Begin);
					Model.Config = new StreamReader(stream).ReadToEnd();
					worker.ReportProgress(100); // Make it appear nicely on the progress bar
				}
				return true;
			}
			catch (Exception exc)
			{
				// Any failure in the download is rethrown as an ApplicationException whose text
				// embeds the inner exception's message, or the exception's own message when there
				// is no inner one.
				throw new ApplicationException(string.Format(CultureInfo.CurrentCulture, Resources.CannotLoadConfiguration, (exc.InnerException ?? exc).Message));
			}
		}

		#endregion
	}
}
