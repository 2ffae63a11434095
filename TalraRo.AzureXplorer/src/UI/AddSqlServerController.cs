using System;
using System.ComponentModel;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class AddSqlServerController
    {
        public AddSqlServerModel Model { get; private set; }

        public AddSqlServerController(ISubscriptionProperties subscription)
        {
            this.Model = new AddSqlServerModel(subscription);
        }

        /// <summary>
        /// Creates the server on a worker thread; Model.Server is set only on success.
        /// </summary>
        public void CreateSqlServer(string location, string administratorLogin, string administratorPassword, Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
                {
                    var service = new SqlAzureService(this.Model.Subscription);
                    e.Result = service.CreateServer(administratorLogin, administratorPassword, location);
                };
            worker.RunWorkerCompleted += (sender, e) =>
                {
                    if (e.Error == null)
                    {
                        this.Model.Server = (SqlAzureServer)e.Result;
                    }

                    if (callback != null)
                    {
                        callback(e.Error);
                    }
                };
            worker.RunWorkerAsync();
        }
    }
}
