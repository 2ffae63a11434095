/*
 * Drives the add-hosted-service dialog. Each public method starts a BackgroundWorker whose DoWork
 * calls a management service with the model's subscription. Results are written into the shared
 * AddHostedServiceModel only in the worker's completion handler, not inside DoWork. That handler
 * then passes e.Error to the callback, where null means success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class AddHostedServiceController
    {
        public AddHostedServiceModel Model { get; private set; }

        public AddHostedServiceController(ISubscriptionProperties subscription)
        {
            Model = new AddHostedServiceModel(subscription);
        }

        /// <summary>
        /// Model.HostedService is assigned only when the worker finished without error, and the
        /// callback receives e.Error in either case.
        /// </summary>
        public void CreateHostedService(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += new
                DoWorkEventHandler(OnDoWork);
            worker.RunWorkerCompleted += (sender, e) => {
                if (e.Error == null)
                    Model.HostedService = (HostedService)e.Result;
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        public void LoadAffinityGroups(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
                e.Result = new AffinityGroupService(Model.Subscription).List();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Fetched affinity groups are sorted by Label before being added to
                // Model.AffinityGroups; on failure the collection is left as it was.
                if (e.Error == null)
                    Model.AffinityGroups.AddRange(
                        from x in (IEnumerable<AffinityGroup>)e.Result
                        orderby x.Label
                        select x);
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        public void LoadLocations(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
                e.Result = new LocationService(Model.Subscription).List();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Locations are sorted by Name before being added; a failed call adds nothing and
                // only reports the error.
                if (e.Error == null)
                    Model.Locations.AddRange(
                        from x in (IEnumerable<Location>)e.Result
                        orderby x.Name
                        select x);
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // A missing location or affinity group is passed to Create as a null name rather than
            // causing a null reference.
            var model = Model;
            e.Result = new HostedServiceService(model.Subscription).Create(
                model.ServiceName,
                model.ServiceLabel,
                model.ServiceUrl,
                model.ServiceDescription,
                (model.SelectedLocation == null ? null : model.SelectedLocation.Name),
                (model.SelectedAffinityGroup == null ? null : model.SelectedAffinityGroup.Name));
        }
    }
}
