namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using TalraRo.AzureXplorer.Services;
    using TalraRo.AzureXplorer.Services.QueueService;

    internal class QueuePolicyController
    {
        public QueuePolicyModel Model { get; private set; }

        public QueuePolicyController(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Queue queue)
        {
            this.Model = new QueuePolicyModel(policies, selectedPolicy, queue);
        }

        /// <summary>
        /// Reads the queue's stored access policies; expired ones are left out.
        /// </summary>
        public void LoadPolicies(Action<Exception> callback)
        {
            var bgw = new BackgroundWorker();
            bgw.DoWork += (s, e) => e.Result = this.Model.Queue.GetAcl();
            bgw.RunWorkerCompleted += (s, e) =>
                {
                    if (e.Error == null && e.Result != null)
                    {
                        var acl = (QueuePermissions)e.Result;
                        this.Model.SetAllPolicies(acl.SharedAccessPolicies.Where(
                            sap => !sap.ExpiryTime.HasValue || sap.ExpiryTime.Value > DateTime.UtcNow).ToList());
                    }
                    callback(e.Error);
                };
            bgw.RunWorkerAsync();
        }
    }
}
