/*
 * Reads and writes the logging and metrics settings of one storage service, chosen by the model's
 * "blob", "table" or "queue" string. Both calls run on a BackgroundWorker and share the
 * MetricsModel as state. Each reports back through a callback that receives the worker's
 * exception, or null on success.
 */
namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.ComponentModel;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Services;
    using TalraRo.AzureXplorer.Services.BlobService;
    using TalraRo.AzureXplorer.Services.QueueService;
    using TalraRo.AzureXplorer.Services.TableService;

    internal class MetricsController
    {
        public MetricsModel Model { get; private set; }

        public MetricsController(IStorageAccount account, string storageType)
        {
            this.Model = new MetricsModel(account, storageType);
        }

        /// <summary>
        /// Any other storage type does nothing, so e.Result stays null and that null is passed on
        /// to Model.SetProperties.
        /// </summary>
        public void GetProperties(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                switch (this.Model.StorageType)
                {
                    case "blob":
                        var blobStorage = new BlobStorage(this.Model.Account);
                        e.Result = blobStorage.GetProperties();
                        break;
                    case "table":
                        var tableStorage = new TableStorage(this.Model.Account);
                        e.Result = tableStorage.GetProperties();
                        break;
                    case "queue":
                        var queueStorage = new QueueStorage(this.Model.Account);
                        e.Result = queueStorage.GetProperties();
                        break;
                }
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // The model is updated only when no error occurred, but the callback runs in every
                // case.
                if (e.Error == null)
                    this.Model.SetProperties((StorageServiceProperties) e.Result);
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        public void SetProperties(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                // Turned-off options are sent as neutral values. Retention disabled sends 0 days,
                // and metrics disabled forces API inclusion off and 0 retention days. For example,
                // metrics on with retention off and 7 days entered sends 0.
                var args = new StorageServiceProperties
                    {
                        LogDeleteRequests = this.Model.LogDeleteRequests,
                        LogReadRequests = this.Model.LogReadRequests,
                        LogWriteRequests = this.Model.LogWriteRequests,
                        LogRetentionDays = this.Model.LogRetentionEnabled ? this.Model.LogRetentionDays : 0,
                        MetricsEnabled = this.Model.MetricsEnabled,
                        MetricsIncludeApis = this.Model.MetricsEnabled ? this.Model.MetricsIncludeApis : false,
                        MetricsRetentionDays = this.Model.MetricsEnabled && this.Model.MetricsRetentionEnabled ? this.Model.MetricsRetentionDays : 0
                    };
                // An unrecognised storage type sends nothing, and the callback still receives a
                // null error.
                switch (this.Model.StorageType)
                {
                    case "blob":
                        var blobStorage = new BlobStorage(this.Model.Account);
                        blobStorage.SetProperties(args);
                        break;
                    case "table":
                        var tableStorage = new TableStorage(this.Model.Account);
                        tableStorage.SetProperties(args);
                        break;
                    case "queue":
                        var queueStorage = new QueueStorage(this.Model.Account);
                        queueStorage.SetProperties(args);
                        break;
                }
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }
    }
}
