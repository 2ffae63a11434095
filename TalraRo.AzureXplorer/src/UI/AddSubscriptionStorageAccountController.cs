using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class AddSubscriptionStorageAccountController
    {
        public AddSubscriptionStorageAccountModel Model { get; private set; }

        public AddSubscriptionStorageAccountController(ISubscriptionProperties subscription)
        {
            Model = new AddSubscriptionStorageAccountModel(subscription);
        }

        /// <summary>
        /// Creates the account in the selected location or affinity group (each may be null);
        /// Model.StorageAccount is set only on success.
        /// </summary>
        public void CreateStorageAccount(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                var model = Model;
                e.Result = new SubscriptionStorageAccountService(model.Subscription).Create(
                    model.AccountName,
                    model.AccountDescription,
                    model.AccountName,
                    model.SelectedLocation == null ? null : model.SelectedLocation.Name,
                    model.SelectedAffinityGroup == null ? null : model.SelectedAffinityGroup.Name);
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error == null)
                    Model.StorageAccount = (SubscriptionStorageAccount)e.Result;
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        public void LoadAffinityGroups(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => e.Result = new AffinityGroupService(Model.Subscription).List();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error == null)
                    Model.AffinityGroups.AddRange(((IEnumerable<AffinityGroup>)e.Result).OrderBy(x => x.Name));
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        public void LoadLocations(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => e.Result = new LocationService(Model.Subscription).List();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error == null)
                    Model.Locations.AddRange(((IEnumerable<Location>)e.Result).OrderBy(x => x.Name));
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }
    }
}
