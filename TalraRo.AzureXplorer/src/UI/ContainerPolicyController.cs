/*
 * Reads a blob container's access list on a background worker and stores its unexpired shared
 * access policies in the model. The caller's callback gets the worker's error, or null, once the
 * work finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TalraRo.AzureXplorer.Services;
using BlobService = TalraRo.AzureXplorer.Services.BlobService;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;

namespace TalraRo.AzureXplorer.UI
{
    internal class ContainerPolicyController
    {
        public ContainerPolicyModel Model { get; private set; }

        public ContainerPolicyController(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, BlobService.Container container)
        {
            Model = new ContainerPolicyModel(policies, selectedPolicy, container);
        }

        public void LoadPolicies(Action<Exception> callback)
        {
            var bw = new BackgroundWorker();

            bw.DoWork += (s, e) => e.Result = Model.Container.GetAcl();

            bw.RunWorkerCompleted += (s, e) =>
            {
                // The model is updated only on success, so after a failure it keeps its previous
                // policies. A policy without an expiry time is kept, and one with an expiry time
                // is kept only if it expires after the current UTC time.
                if (e.Error == null && e.Result != null)
                {
                    Model.SetAllPolicies(
                        ((BlobService.ContainerPermissions)e.Result).SharedAccessPolicies
                            .Where(sap => !sap.ExpiryTime.HasValue || sap.ExpiryTime.Value > DateTime.UtcNow)
                            .ToList()
                    );
                }

                // The callback runs in both cases, from RunWorkerCompleted.
                callback(e.Error);
            };

            bw.RunWorkerAsync();
        }
    }
}
