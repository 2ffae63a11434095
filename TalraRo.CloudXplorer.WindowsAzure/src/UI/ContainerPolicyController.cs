/*
 * Fetches a container's access policy list on a BackgroundWorker thread so the caller is not
 * blocked. When the fetch finishes, it stores only the policies that are still valid in the model.
 * It then reports the outcome through the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    class ContainerPolicyController
    {
        public ContainerPolicyModel Model { get; private set; }

        public ContainerPolicyController(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Container container)
        {
            Model = new ContainerPolicyModel(policies, selectedPolicy, container);
        }

        /// <summary>
        /// Loads container policies
        /// </summary>
        public void LoadPolicies(Action<Exception> callback)
        {
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (s, e) =>
            {
                e.Result = Model.Container.GetAcl();
            };

            worker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error == null && e.Result != null)
                {
                    // Runs only on success with a result, so a failed fetch leaves the model
                    // untouched. Policies with no expiry, or an expiry later than the current UTC
                    // time, are kept; one that expired an hour ago is dropped.
                    Model.SetAllPolicies(((ContainerPermissions)e.Result).SharedAccessPolicies.Where(
                        sap => sap.ExpiryTime == null || sap.ExpiryTime.Value > DateTime.UtcNow
                    ).ToList());
                }

                // The callback is invoked on both success and failure, receiving null when the
                // load succeeded.
                callback(e.Error);
            };
            worker.RunWorkerAsync(Model.Container);
        }
    }
}
