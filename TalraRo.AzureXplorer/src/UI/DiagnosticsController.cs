/*
 * Reads and writes the diagnostics configuration of one role instance in a deployment, on
 * background threads, through a DiagnosticsModel. LoadConfig must succeed first: it tries the
 * subscription's storage accounts in turn until one returns a configuration. It then stores that
 * configuration together with the account name and key that worked. GetConfig builds a new
 * configuration from the stored one. ApplyConfig writes that configuration back with the same
 * account, and does nothing if no account was found. Both public methods report through a callback
 * that gets the exception, or null when the work finished without one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.Diagnostics;
using Microsoft.WindowsAzure.Diagnostics.Management;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class DiagnosticsController
    {
        public DiagnosticsModel Model { get; private set; }

        public DiagnosticsController(ISubscriptionProperties subscription, Deployment deployment, RoleInstance roleInstance)
        {
            this.Model = new DiagnosticsModel(subscription, deployment, roleInstance);
        }

        public void LoadConfig(Action<Exception> callback)
        {
            BackgroundWorker worker = new BackgroundWorker();

            // Runs on a worker thread; an exception from any account ends the loop and reaches the
            // completion handler as e.Error.
            worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                SubscriptionStorageAccountService service = new SubscriptionStorageAccountService(Model.Subscription);

                foreach (SubscriptionStorageAccount account in service.List())
                {
                    // Only the first key of the pair is used; accounts whose key is null or empty
                    // are skipped.
                    KeyValuePair<string, string> keys = account.GetKeys();

                    if (!string.IsNullOrEmpty(keys.Key))
                    {
                        // The true argument makes the storage account use HTTPS endpoints.
                        StorageCredentialsAccountAndKey credentials = new StorageCredentialsAccountAndKey(account.Name, keys.Key);

                        e.Result = new RoleInstanceDiagnosticManager(new CloudStorageAccount(credentials, true), Model.Deployment.PrivateId, Model.RoleInstance.RoleName, Model.RoleInstance.Name).GetCurrentConfiguration();

                        // The first account that returns a configuration wins, and its name and
                        // key are kept for ApplyConfig; a null result leaves e.Result null and
                        // moves on to the next account.
                        if (e.Result != null)
                        {
                            Model.AccountName = account.Name;
                            Model.AccountKey = keys.Key;
                            break;
                        }
                    }
                }
            };

            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                // Reading e.Result when e.Error is set would throw, so it is read only on success;
                // when no account returned a configuration, Config becomes null.
                if (e.Error == null)
                    Model.Config = (DiagnosticMonitorConfiguration) e.Result;

                callback(e.Error);
            };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Requires Model.Config to be non-null, which holds only after LoadConfig found a
        /// configuration.
        /// </summary>
        DiagnosticMonitorConfiguration GetConfig()
        {
            DiagnosticsModel model = Model;

            // Copies the two basic log buffers, the poll interval, the directories and the overall
            // quota field by field.
            var config= new DiagnosticMonitorConfiguration
            {
                     Logs=new BasicLogsBufferConfiguration()
                     {
                        BufferQuotaInMB=model.Config.Logs.BufferQuotaInMB,
                        ScheduledTransferPeriod=model.Config.Logs.ScheduledTransferPeriod,
                        ScheduledTransferLogLevelFilter=model.Config.Logs.ScheduledTransferLogLevelFilter
                     },
                     DiagnosticInfrastructureLogs=new BasicLogsBufferConfiguration()
                         {
                             BufferQuotaInMB = model.Config.DiagnosticInfrastructureLogs.BufferQuotaInMB,
                             ScheduledTransferPeriod = model.Config.DiagnosticInfrastructureLogs.ScheduledTransferPeriod,
                             ScheduledTransferLogLevelFilter =model.Config.DiagnosticInfrastructureLogs.ScheduledTransferLogLevelFilter
                         },
                         ConfigurationChangePollInterval=model.Config.ConfigurationChangePollInterval,
                         Directories=model.Config.Directories,
                         OverallQuotaInMB=model.Config.OverallQuotaInMB
                    };

            // Event log settings are carried over only when transfers are scheduled and sources
            // exist: a period of 00:05:00 with two sources is copied, while a zero period is
            // skipped even with sources, and the new configuration then keeps its own event log
            // setting.
            if (model.Config.WindowsEventLog.ScheduledTransferPeriod > TimeSpan.Zero && model.Config.WindowsEventLog.DataSources.Count>0)
            {
                config.WindowsEventLog=new WindowsEventLogsBufferConfiguration()
                            {
                                BufferQuotaInMB = model.Config.WindowsEventLog.BufferQuotaInMB,
                                ScheduledTransferPeriod = model.Config.WindowsEventLog.ScheduledTransferPeriod,
                                ScheduledTransferLogLevelFilter = model.Config.WindowsEventLog.ScheduledTransferLogLevelFilter
                            };

                // Sources are added one at a time to the new buffer's own collection.
                foreach (string dataSource in model.Config.WindowsEventLog.DataSources)
                    config.WindowsEventLog.DataSources.Add(dataSource);
            }
            // Performance counters follow the same rule as the event log: a positive transfer
            // period and at least one data source.
            if (model.Config.PerformanceCounters.ScheduledTransferPeriod > TimeSpan.Zero && model.Config.PerformanceCounters.DataSources.Count > 0)
            {
                config.PerformanceCounters=new PerformanceCountersBufferConfiguration()
                 {
                     BufferQuotaInMB = model.Config.PerformanceCounters.BufferQuotaInMB,
                     ScheduledTransferPeriod = model.Config.PerformanceCounters.ScheduledTransferPeriod
                 };

                foreach (PerformanceCounterConfiguration dataSource in model.Config.PerformanceCounters.DataSources)
                    config.PerformanceCounters.DataSources.Add(dataSource);
            }

            return config;
        }

        public void ApplyConfig(Action<Exception> callback)
        {
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                // Without the account name and key saved by a successful LoadConfig, nothing is
                // written and the callback still receives null.
                if(!string.IsNullOrEmpty(Model.AccountName) && !string.IsNullOrEmpty(Model.AccountKey)) 
                {
                    DiagnosticMonitorConfiguration config = GetConfig();

                    StorageCredentialsAccountAndKey credentials = new StorageCredentialsAccountAndKey(Model.AccountName, Model.AccountKey);

                    RoleInstanceDiagnosticManager diagnosticMonitorConfiguration = new RoleInstanceDiagnosticManager(new CloudStorageAccount(credentials, true),
                        Model.Deployment.PrivateId, Model.RoleInstance.RoleName, Model.RoleInstance.Name);

                    diagnosticMonitorConfiguration.SetCurrentConfiguration(config);
                }
            };

            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                // Passes any exception from building or writing the configuration to the caller,
                // or null on success.
                callback(e.Error);
            };

            worker.RunWorkerAsync();
        }
    }
}
