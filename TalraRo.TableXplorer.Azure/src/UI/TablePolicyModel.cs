/*
 * Holds the data a shared access policy view binds to: the storage account and table name fixed at
 * construction, a bindable list of the table's policies, and the currently selected policy.
 */
using System.Collections.Generic;
using System.ComponentModel;

using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class TablePolicyModel
    {
        public IStorageAccount StorageAccount { get; private set; }

        public string TableName { get; private set; }

        public SharedAccessPolicy SelectedPolicy { get; set; }
       
        public BindingList<SharedAccessPolicy> AllPolicies { get; private set; }
        
        public void SetAllPolicies(List<SharedAccessPolicy> policies)
        {
            if (policies != null)
            {
                // Notifications are switched off while adding, so bound controls see one reset
                // instead of one event per policy; the finally block turns them back on even if an
                // Add throws.
                AllPolicies.RaiseListChangedEvents = false;
                try
                {
                    foreach (var policy in policies)
                    {
                        AllPolicies.Add(policy);
                    }
                }
                finally
                {
                    AllPolicies.RaiseListChangedEvents = true;
                    AllPolicies.ResetBindings();
                }
            }
        }

        public TablePolicyModel(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, IStorageAccount account, string tableName)
        {
            // The list must exist before SetAllPolicies runs, because that method appends to it; a
            // null policy list leaves the list empty.
            AllPolicies = new BindingList<SharedAccessPolicy>();
            SetAllPolicies(policies);
            SelectedPolicy = selectedPolicy;
            StorageAccount = account;
            TableName = tableName;
        }
    }
}
