/*
 * Creates a traffic profile off the calling thread through a BackgroundWorker. On success the
 * result is stored in Model.TrafficProfile, and the callback then receives the error, or null.
 */
using System;
using System.ComponentModel;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class AddTrafficProfileController
    {
        public AddTrafficProfileModel Model { get; private set; }

        public AddTrafficProfileController(ISubscriptionProperties subscription)
        {
            Model = new AddTrafficProfileModel(subscription);
        }

        public void CreateProfile(Action<Exception> callback)
        {
            var bw = new BackgroundWorker();
            bw.DoWork += (sender, e) => 
                { 
                    var model = Model;
                    // Trailing dots are trimmed before the suffix is added, so both "myapp" and
                    // "myapp." become "myapp.trafficmanager.net".
                    e.Result = new TrafficProfileService(model.Subscription).Create(model.Name, 
                        model.DomainName.TrimEnd('.') + ".trafficmanager.net");
                };
            bw.RunWorkerCompleted += (sender, e) => 
                {
                    // e.Result is read only when there is no error, because reading it after a
                    // failure throws.
                    if (e.Error == null)
                    {
                        Model.TrafficProfile = (TrafficProfile)e.Result;
                    }
                    callback(e.Error);
                };
            bw.RunWorkerAsync();
        }
    }
}
