/*
 * Loads a table's stored access policies into a TablePolicyModel, which also holds the caller's
 * policies, the selected policy, the account and the table name. LoadPolicies reads the table's
 * permissions on a background task and converts each SDK policy to the application's
 * SharedAccessPolicy. Back on the caller's synchronization context, it gives the model only the
 * policies with no expiry or a future one. It then calls back with null or the task's exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage.Table;

namespace TalraRo.TableXplorer.Azure.UI
{
    class TablePolicyController
    {
        public TablePolicyController(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, IStorageAccount account, string tableName)
        {
            this.Model = new TablePolicyModel(policies, selectedPolicy, account, tableName);
        }

        public TablePolicyModel Model { get; private set; }

        public void LoadPolicies(Action<Exception> callback)
        {
            // The account and table name are copied before the task starts, so the background work
            // does not touch the model.
            var account = this.Model.StorageAccount;
            var table = this.Model.TableName;

            Task.Factory
                .StartNew(() =>
                {
                    var cloudTable = StorageTableManager.GetClient(account).GetTableReference(table);
                    // GetPermissions is a blocking service call, which is why it runs on the
                    // background task.
                    var permissions = cloudTable.GetPermissions();

                    // Qualified with Infrastructure to keep it apart from the SDK's
                    // TablePermissions in Microsoft.WindowsAzure.Storage.Table.
                    var result = new Infrastructure.TablePermissions();

                    if (permissions.SharedAccessPolicies != null)
                    {
                        // AddRange enumerates the projection at once, so the conversion also
                        // happens on the background task.
                        result.SharedAccessPolicies.AddRange(permissions.SharedAccessPolicies
                            .Select(x =>
                            {
                                // The dictionary key, the policy's identifier, becomes its name.
                                var policy = new SharedAccessPolicy(x.Key);
                                if (x.Value.SharedAccessExpiryTime != null)
                                {
                                    // DateTimeOffset values are stored as UTC DateTime. A missing
                                    // time keeps the new policy's default.
                                    policy.ExpiryTime = x.Value.SharedAccessExpiryTime.Value.UtcDateTime;
                                }
                                if (x.Value.SharedAccessStartTime != null)
                                {
                                    policy.StartTime = x.Value.SharedAccessStartTime.Value.UtcDateTime;
                                }
                                // Each of the four SDK flags maps to the application flag of the
                                // same name, so Query | Update stays Query | Update. Other SDK
                                // flags are not carried over.
                                if (x.Value.Permissions.HasFlag(SharedAccessTablePermissions.Add)) 
                                { 
                                    policy.Permissions |= SharedAccessPermissions.Add; 
                                }
                                if (x.Value.Permissions.HasFlag(SharedAccessTablePermissions.Delete)) 
                                { 
                                    policy.Permissions |= SharedAccessPermissions.Delete; 
                                }
                                if (x.Value.Permissions.HasFlag(SharedAccessTablePermissions.Query)) 
                                { 
                                    policy.Permissions |= SharedAccessPermissions.Query; 
                                }
                                if (x.Value.Permissions.HasFlag(SharedAccessTablePermissions.Update)) 
                                { 
                                    policy.Permissions |= SharedAccessPermissions.Update; 
                                }
                                return policy;
                            }));
                    }

                    return result;
                })
                .ContinueWith(task => 
                    {
                        if (task.Exception == null)
                        {
                            if (task.Result != null)
                            {
                                // Expiry is compared in UTC when the continuation runs. A policy
                                // that expired a minute ago is dropped, and one with no expiry is
                                // kept.
                                this.Model.SetAllPolicies(task.Result.SharedAccessPolicies
                                    .Where(x => (x.ExpiryTime == null) || x.ExpiryTime.Value > DateTime.UtcNow)
                                    .ToList());
                            }
                        }

                        // The callback runs after both success and failure, with null on success.
                        callback(task.Exception);
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
