namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Services;
    using TalraRo.AzureXplorer.Services.TableService;

    /// <summary>
    /// Policy controller.
    /// </summary>
    internal class TablePolicyController
    {
        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        public TablePolicyModel Model { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TablePolicyController"/> class.
        /// </summary>
        /// <param name="policies">The policies.</param>
        /// <param name="selectedPolicy">The selected policy.</param>
        /// <param name="account">The account.</param>
        /// <param name="tableName">Name of the table.</param>
        public TablePolicyController(
            List<SharedAccessPolicy> policies,
            SharedAccessPolicy selectedPolicy,
            IStorageAccount account,
            string tableName)
        {
            this.Model = new TablePolicyModel(policies, selectedPolicy, account, tableName);
        }

        /// <summary>
        /// Loads the policies.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void LoadPolicies(Action<Exception> callback)
        {
            // The ACL is fetched on a worker thread; the model is updated in the completion
            // handler.
            var bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler((s, e) =>
                {
                    var svc = new TableStorage(this.Model.StorageAccount);
                    e.Result = svc.GetAcl(this.Model.TableName);
                });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler((s, e) =>
                {
                    if (e.Error == null && e.Result != null)
                    {
                        var acl = (TablePermissions)e.Result;
                        // Expired policies are dropped; a policy with no expiry is always kept.
                        // The expiry is compared with UtcNow, so an expiry of 10:00 UTC is dropped
                        // at 10:05 UTC.
                        this.Model.SetAllPolicies(acl.SharedAccessPolicies.Where(
                            sap => !sap.ExpiryTime.HasValue || sap.ExpiryTime.Value > DateTime.UtcNow).ToList());
                    }
                    // The callback always runs, with the error or with null on success.
                    callback(e.Error);
                });
            bgw.RunWorkerAsync();
        }
    }
}
