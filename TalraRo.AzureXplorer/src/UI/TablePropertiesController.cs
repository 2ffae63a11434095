/*
 * Loads and saves the shared access policies of one table for TablePropertiesModel. LoadTableData
 * reads the table's ACL on a BackgroundWorker thread and hands its policies to the model;
 * SaveModel sends the model's policies back as a new ACL when the model is marked modified. Both
 * report through a callback that must not be null, and change the model only after the service
 * call has succeeded.
 */
namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.ComponentModel;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Services.TableService;

    /// <summary>
    /// Controller to manage a <see cref="TablePropertiesModel"/>.
    /// </summary>
    class TablePropertiesController
    {
        /// <summary>
        /// Gets the table properties model.
        /// </summary>
        /// <value>The table properties model.</value>
        public TablePropertiesModel Model { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TablePropertiesController"/> class.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="tableName">Name of the table.</param>
        public TablePropertiesController(
            IStorageAccount account,
            string tableName)
        {
            this.Model = new TablePropertiesModel(account, tableName);
        }

        /// <summary>
        /// Loads the table data.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void LoadTableData(Action<Exception> callback)
        {
            var bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler((sender, e) =>
                {
                    var svc = new TableStorage(this.Model.Account);
                    e.Result = svc.GetAcl(this.Model.TableName);
                });
            bgw.RunWorkerCompleted += (sender, e) =>
                {
                    // A null result is treated like an empty load: the model keeps its policies
                    // and the callback still receives a null error.
                    if (e.Error == null && e.Result != null)
                    {
                        var acl = (TablePermissions)e.Result;
                        this.Model.SetPolicies(acl.SharedAccessPolicies);
                    }
                    callback(e.Error);
                };
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Saves the model.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void SaveModel(Action<Exception> callback)
        {
            if (this.Model.Modified)
            {
                var bgw = new BackgroundWorker();
                bgw.DoWork += new DoWorkEventHandler((sender, e) =>
                    {
                        // Modified can be true while PoliciesModified is false; then no service
                        // call is made, yet Modified is still cleared on completion.
                        if (this.Model.PoliciesModified)
                        {
                            var svc = new TableStorage(this.Model.Account);
                            // The ACL sent holds exactly the model's current policies, built fresh
                            // rather than taken from the loaded permissions.
                            var acl = new TablePermissions();
                            acl.SharedAccessPolicies.AddRange(this.Model.Policies);
                            svc.SetAcl(this.Model.TableName, acl);
                            // The saved list goes back through SetPolicies, the same call
                            // LoadTableData uses, and only after SetAcl returned without throwing.
                            this.Model.SetPolicies(this.Model.Policies);
                        }
                    });
                bgw.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            // On failure Modified stays true, so a later SaveModel call tries
                            // again.
                            this.Model.Modified = false;
                        }
                        callback(e.Error);
                    };
                bgw.RunWorkerAsync();
            }
            else
            {
                // With nothing to save no worker starts, and the callback runs synchronously
                // before SaveModel returns.
                callback(null);
            }
        }
    }
}
