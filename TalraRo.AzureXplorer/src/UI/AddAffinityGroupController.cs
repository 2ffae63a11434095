/*
 * Performs the two slow Azure calls behind the add-affinity-group dialog on BackgroundWorker
 * threads and writes their results into one shared AddAffinityGroupModel. Each method reports
 * completion through a callback that receives the error, or null on success. The model is touched
 * only when there was no error.
 */
using System;
using System.ComponentModel;
using System.Linq;

using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class AddAffinityGroupController
    {
        public AddAffinityGroupModel Model { get; private set; }

        public AddAffinityGroupController(ISubscriptionProperties subscription)
        {
            this.Model = new AddAffinityGroupModel(subscription);
        }

        /// <summary>
        /// Reads name, label, description and location from the model on the worker thread, so the
        /// caller must finish editing the model before calling. A null SelectedLocation sends a
        /// null location name.
        /// </summary>
        public void CreateAffinityGroup(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                var model = this.Model;
                var service = new AffinityGroupService(model.Subscription);
                
                e.Result = service.Create(
                    model.GroupName,
                    model.GroupLabel,
                    model.GroupDescription,
                    model.SelectedLocation == null ? null : model.SelectedLocation.Name);
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Reading e.Result after DoWork threw would itself throw, so the result is taken
                // only on success.
                if (e.Error == null)
                {
                    this.Model.AffinityGroup = (AffinityGroup)e.Result;
                }
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        public void LoadLocations(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                var service = new LocationService(this.Model.Subscription);
                e.Result = service.List();
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error == null)
                {
                    // Sorted by name and appended to whatever Locations already holds.
                    this.Model.Locations.AddRange(
                        ((System.Collections.Generic.IEnumerable<Location>)e.Result).OrderBy(x => x.Name));
                }
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }
    }
}
