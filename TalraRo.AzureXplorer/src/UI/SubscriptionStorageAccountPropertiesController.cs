/*
 * Loads properties and keys for one subscription storage account and regenerates a key, each on
 * its own BackgroundWorker. Model.StorageAccount is passed as the worker argument. The completion
 * handler writes the result into the model and then calls the callback with any error. The
 * callback is invoked without a null check, so it must be supplied.
 */
using System;
using TalraRo.AzureXplorer.Services.ManagementService;
using System.Collections.Generic;
using System.ComponentModel;

namespace TalraRo.AzureXplorer.UI
{
    internal class SubscriptionStorageAccountPropertiesController
    {
        public SubscriptionStorageAccountPropertiesModel Model { get; private set; }

        public SubscriptionStorageAccountPropertiesController(SubscriptionStorageAccount storageAccount)
        {
            Model = new SubscriptionStorageAccountPropertiesModel(storageAccount);
        }

        public void GetSubscriptionStorageAccountProperties(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();

            worker.DoWork += new DoWorkEventHandler(
                (sender, e) =>
                {
                    // The account comes from e.Argument, the value given to RunWorkerAsync, not
                    // from the model field.
                    e.Result = ((SubscriptionStorageAccount)e.Argument).GetProperties();;
                });

            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                (sender, e) =>
                {
                    if (e.Error == null)
                    {
                        // On error the properties already in the model stay as they were.
                        Model.Properties = (SubscriptionStorageAccountProperties)e.Result;
                    }
                    callback(e.Error);
                });

            worker.RunWorkerAsync(Model.StorageAccount);
        }

        public void GetSubscriptionStorageAccountKeys(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();

            worker.DoWork += new DoWorkEventHandler(
                delegate(object sender, DoWorkEventArgs e)
                {
                    e.Result = ((SubscriptionStorageAccount)e.Argument).GetKeys();
                });

            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                delegate(object sender, RunWorkerCompletedEventArgs e)
                {
                    // Unlike RegenerateKey, a failure here replaces Keys with a pair of empty
                    // strings, so earlier keys are not shown after an error.
                    Model.Keys = (e.Error != null)
                        ? new KeyValuePair<string, string>(string.Empty, string.Empty)
                        : (KeyValuePair<string, string>)e.Result;
                    callback(e.Error);
                });

            worker.RunWorkerAsync(Model.StorageAccount);
        }

        public void RegenerateKey(Action<Exception> callback, bool primary)
        {
            var worker = new BackgroundWorker();

            worker.DoWork += new DoWorkEventHandler(
                (sender, e) =>
                {
                    // The primary flag is captured by the lambda, while the account arrives
                    // through the worker argument.
                    e.Result = ((SubscriptionStorageAccount)e.Argument).RegenerateKey(primary);
                });

            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                (sender, e) =>
                {
                    if (e.Error == null)
                    {
                        // On failure the previous keys are kept.
                        Model.Keys = (KeyValuePair<string, string>)e.Result;
                    }
                    callback(e.Error);
                });

            worker.RunWorkerAsync(Model.StorageAccount);
        }
    }
}
