/*
 * Loads an affinity group's properties on a background thread and stores them in a model built
 * around that group. The callback gets the load's exception, or null once the model's properties
 * are set.
 */
using System;
using TalraRo.AzureXplorer.Services.ManagementService;
using System.ComponentModel;

namespace TalraRo.AzureXplorer.UI
{
    class AffinityGroupPropertiesController
    {
        public AffinityGroupPropertiesModel Model
        {
            get;
            private set;
        }

        public AffinityGroupPropertiesController(AffinityGroup affinityGroup)
        {
            Model = new AffinityGroupPropertiesModel(affinityGroup);
        }
        
        public void GetAffinityGroupProperties(Action<Exception> callback)
        {
            BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                // Runs off the calling thread; an exception thrown by GetProperties surfaces as
                // e.Error in the completion handler.
                e.Result = ((AffinityGroup)e.Argument).GetProperties();
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // On failure Properties keeps its previous value.
                if (e.Error == null)
                {
                    Model.Properties = (AffinityGroupProperties)e.Result;
                }

                callback(e.Error);
            };

            worker.RunWorkerAsync(Model.AffinityGroup);
        }
    }
}
