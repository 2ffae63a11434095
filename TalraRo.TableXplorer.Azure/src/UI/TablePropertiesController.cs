/*
 * Loads and saves a table's shared access policies on background tasks, then applies the results
 * to the TablePropertiesModel back on the caller's synchronization context. LoadAcl reads the
 * table's permissions, converts each SDK policy into the app's SharedAccessPolicy and hands the
 * list to the model. SaveModel converts the model's policies the other way and writes them, but
 * only when the model reports changes. Both pass the task's exception, or null, to the callback.
 * Call them on a thread with a synchronization context, such as the UI thread, because
 * FromCurrentSynchronizationContext throws otherwise.
 */
using System;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using System.Threading.Tasks;
using System.Linq;

namespace TalraRo.TableXplorer.Azure.UI
{
    class TablePropertiesController
    {
        public TablePropertiesModel Model { get; private set; }

        public TablePropertiesController(IStorageAccount account, string tableName)
        {
            Model = new TablePropertiesModel(account, tableName);
        }

        public void LoadAcl(Action<Exception> callback)
        {
            // Account and table name go into locals before the task starts, so the background work
            // does not read Model.
            var acc = Model.Account;
            string table = Model.TableName;

            Task.Factory.StartNew(() =>
            {
                // The local development emulator gets its client from DevStorageTableManager, and
                // every other account type from StorageTableManager.
                var client = acc.Type == StorageAccountType.WindowsAzureDevStorage
                    ? DevStorageTableManager.GetClient(acc)
                    : StorageTableManager.GetClient(acc);

                // GetPermissions is a blocking network call, which is why it runs inside the task.
                Microsoft.WindowsAzure.Storage.Table.TablePermissions tablePermissions = client
                        .GetTableReference(table)
                        .GetPermissions();

                var result = new TalraRo.TableXplorer.Azure.Infrastructure.TablePermissions();

                // Store the acl
                if (tablePermissions.SharedAccessPolicies != null)
                {
                    result.SharedAccessPolicies.AddRange(
                        tablePermissions.SharedAccessPolicies.Select(x =>
                        {
                            // The dictionary key is the policy identifier. Missing start or expiry
                            // times leave the policy's values unset, and present ones become
                            // DateTime values of Kind Utc.
                            var policy = new SharedAccessPolicy(x.Key);

                            if (x.Value.SharedAccessExpiryTime != null)
                            {
                                policy.ExpiryTime = x.Value.SharedAccessExpiryTime.Value.UtcDateTime;
                            }

                            if (x.Value.SharedAccessStartTime != null)
                            {
                                policy.StartTime = x.Value.SharedAccessStartTime.Value.UtcDateTime;
                            }

                            // Flags are copied one at a time, so a server Query|Update policy
                            // becomes Query|Update here. Any SDK flag other than these four is
                            // dropped.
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
                        })
                    );
                }

                return result;

            }).ContinueWith(e =>
            {
                // Result is read only when there is no exception, because reading Result on a
                // faulted task would throw again.
                if (e.Exception == null && e.Result != null)
                {
                    Model.SetPolicies(e.Result.SharedAccessPolicies);
                }

                // On failure the callback receives the task's AggregateException, and on success
                // it receives null.
                callback(e.Exception);

            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void SaveModel(Action<Exception> callback)
        {
            // When nothing is modified, no task starts and the callback runs at once on the
            // calling thread.
            if (Model.Modified)
            {
                var acc = Model.Account;
                string table = Model.TableName;
                // These values are captured into locals before the task starts, so the background
                // work reads the locals and not the model.
                var policies = Model.Policies;
                bool policiesModified = Model.PoliciesModified;


                Task.Factory.StartNew(() =>
                {
                    // If the model is modified but its policies are not, the task does nothing and
                    // the continuation only clears Modified.
                    if (policiesModified)
                    {
                        //save access policies
                        var acl = new Microsoft.WindowsAzure.Storage.Table.TablePermissions();

                        // Every policy in the model is sent, not only the changed ones, because
                        // setting a table's permissions replaces its whole stored policy set.
                        foreach (var item in policies)
                        {
                            var accessPolicy = new SharedAccessTablePolicy();

                            if (item.ExpiryTime != null)
                            {
                                // ToUniversalTime treats Unspecified times as local. Values loaded
                                // by LoadAcl are already Utc, so they round-trip unchanged.
                                accessPolicy.SharedAccessExpiryTime = item.ExpiryTime.Value.ToUniversalTime();
                            }
                            if (item.StartTime != null)
                            {
                                accessPolicy.SharedAccessStartTime = item.StartTime.Value.ToUniversalTime();
                            }

                            if (item.Permissions.HasFlag(SharedAccessPermissions.Query))
                            {
                                accessPolicy.Permissions |= SharedAccessTablePermissions.Query;
                            }

                            if (item.Permissions.HasFlag(SharedAccessPermissions.Add))
                            {
                                accessPolicy.Permissions |= SharedAccessTablePermissions.Add;
                            }
                            if (item.Permissions.HasFlag(SharedAccessPermissions.Update))
                            {
                                accessPolicy.Permissions |= SharedAccessTablePermissions.Update;
                            }
                            if (item.Permissions.HasFlag(SharedAccessPermissions.Delete))
                            {
                                accessPolicy.Permissions |= SharedAccessTablePermissions.Delete;
                            }

                            acl.SharedAccessPolicies.Add(item.Id, accessPolicy);
                        }

                        var client = acc.Type == StorageAccountType.WindowsAzureDevStorage
                            ? DevStorageTableManager.GetClient(acc)
                            : StorageTableManager.GetClient(acc);


                        client.GetTableReference(table).SetPermissions(acl);
                    }

                }).ContinueWith(e =>
                {
                    // On failure Modified stays true, so the model still counts as unsaved and a
                    // later save will write again.
                    if (e.Exception == null)
                    {
                        if (policiesModified)
                        {
                            // The written list goes back into the model only after the server has
                            // accepted it.
                            Model.SetPolicies(policies);
                        }

                        Model.Modified = false;
                    }

                    callback(e.Exception);

                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                callback(null);
            }
        }
    }
}
