/*
 * Loads diagnostic log entries for a hosted service deployment on a BackgroundWorker and feeds
 * them into the model as they arrive. LoadData resolves the deployment if the model has none. It
 * then picks the first storage account whose key opens a diagnostics configuration for the
 * deployment's first role instance. Next it runs the log loader chosen by Model.LogType over the
 * model's selected date range. Each batch the loader reports is added to the model through
 * ProgressChanged, and setting CancellationPending stops the loader at its next progress report.
 */
using System;
using System.ComponentModel;
using System.Linq;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.LogViewer;
using TalraRo.AzureXplorer.Services.ManagementService;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.Diagnostics;
using Microsoft.WindowsAzure.Diagnostics.Management;

namespace TalraRo.AzureXplorer
{
    internal class LogViewerToolWindowController
    {
        public LogViewerToolWindowController(
            ISubscriptionProperties subscription, 
            HostedService service, DeploymentSlot slot)
        {
            Model = new LogViewerToolWindowModel(subscription, service, slot);
        }

        public LogViewerToolWindowController(ISubscriptionProperties subscription, Deployment deployment)
        {
            Model = new LogViewerToolWindowModel(subscription, deployment);
        }
      
        public LogViewerToolWindowModel Model { get; private set; }

        /// <summary>
        /// Read in ProgressChanged; setting it true makes the worker cancel, which the loader sees
        /// on its next progress callback. LoadData resets it to false.
        /// </summary>
        public bool CancellationPending { get; set; }

        public void LoadData(Action<Exception, bool> callback, Action progressCallback)
        {
            CancellationPending = false;

            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

            worker.DoWork += (sender, e) =>
            {
                if (Model.Deployment == null)
                {
                    // A missing slot defaults to Production; the resolved deployment is cached on
                    // the model, so later loads skip this lookup.
                    Model.Deployment = Model.Service.GetDeployment(Model.Slot.HasValue ? Model.Slot.Value : DeploymentSlot.Production);
                    // Exceptions thrown in DoWork reach callback as its Exception argument.
                    if (Model.Deployment == null)
                        throw new ApplicationException(Resources.NoDeployment);
                }
        
                var subscriptionStorageAccountService = new SubscriptionStorageAccountService(this.Model.Subscription);

                IStorageAccount storageAccount = null;
                
                //Try and get the diagnostic details from the roles in this deployment.
                //If we don't find any, there is not a lot we can do.

                if (Model.Deployment.RoleInstances.Any())
                {
                    //Foreach storage account get the diagnostic info and store the details from the first one
                    //we find that has the properties (we can't tell at this point if this is a correct account, and the
                    //only way to find out is to try and load the data)

                    foreach (var sa in subscriptionStorageAccountService.List())
                    {
                        //Sometimes the storage account is reported, but access to it is denied.
                        //If that happens, we can't get in and try to retrieve logs, so skip over that one

                        var keys = sa.GetKeys();
                        if (!string.IsNullOrEmpty(keys.Key))
                        {
                            var credentials = new StorageCredentialsAccountAndKey(sa.Name, keys.Key);
                            // Probes with the first role instance only, using HTTPS credentials
                            // built from the account's key.
                            var diagnosticMonitorConfiguration = new RoleInstanceDiagnosticManager(new CloudStorageAccount(credentials, true), this.Model.Deployment.PrivateId, this.Model.Deployment.RoleInstances[0].RoleName, this.Model.Deployment.RoleInstances[0].Name).GetCurrentConfiguration();

                            if (diagnosticMonitorConfiguration != null)
                            {
                                storageAccount = new StorageAccountProperties
                                {
                                    AccountKey = keys.Key,
                                    AccountName = sa.Name,
                                    UseHttps = true
                                }.ToStorageAccount();

                                break;
                            }
                        }
                    }
                }

                // With no usable account DoWork ends quietly: callback gets a null error and the
                // model gets no entries.
                if (storageAccount == null)
                    return;

                LogLoaderBase logLoaderBase;

                switch (Model.LogType)
                {
                    case LogType.AzureLog:
                        logLoaderBase = new AzureLogLoader();
                        break;
                    
                    case LogType.DiagnosticInfrastructureLog:
                        logLoaderBase = new DianosticInfrastructureLogLoader();
                        break;

                    case LogType.WindowsEventsLog:
                        logLoaderBase = new WindowsEventLogLoader();
                        break;

                    default:
                        throw new ArgumentException("Invalid LogType.");
                }

                logLoaderBase.Account = storageAccount;
                logLoaderBase.Deployment = Model.Deployment;
                // Each list entry's Item2 computes its date when invoked, so the range is
                // evaluated here, at load time.
                logLoaderBase.From = Model.FromDateList[Model.FromDateCurrentIndex].Item2.Invoke();
                logLoaderBase.To = Model.ToDateList[Model.ToDateCurrentIndex].Item2.Invoke();
                // Returning false tells the loader to stop; the batch is reported before the
                // check, so it is still passed on.
                logLoaderBase.ProgressCallback = obj =>
                {
                    worker.ReportProgress(0, obj);

                    if (worker.CancellationPending)
                        return false;

                    return true;
                };

                logLoaderBase.Execute();
            };

            worker.ProgressChanged += (sender, e) =>
            {
                // Runs through the worker's synchronization context. A UserState that is not a
                // non-empty List<LogEntry> adds nothing and skips progressCallback.
                var entries = e.UserState as System.Collections.Generic.List<LogEntry>;
                if (entries != null && entries.Count > 0)
                {
                    Model.AddRawData(entries);

                    if (progressCallback != null)
                        progressCallback();
                }

                // Bridges the controller flag to the worker, since the loader only checks the
                // worker's own CancellationPending.
                if (CancellationPending)
                    worker.CancelAsync();
            };

            // The second argument is true only when there is no error and the worker reports
            // cancellation.
            worker.RunWorkerCompleted += (sender, e) =>
                callback(e.Error, e.Error == null && e.Cancelled);

            worker.RunWorkerAsync();
        }
    }
}
