using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Holds the policy list and the chosen policy for a table.
    /// </summary>
    [System.Reflection.Obfuscation(Feature="properties renaming")]
    class TablePolicyModel
    {
        public IStorageAccount StorageAccount { get; private set; }
        public string TableName { get; private set; }

        public SharedAccessPolicy SelectedPolicy { get; set; }
        public BindingList<SharedAccessPolicy> AllPolicies { get; private set; }

        /// <summary>
        /// Adds the policies with change events off, then sends a single Reset so bound views
        /// rebuild once. A null list leaves the collection as it is; existing items are not
        /// cleared.
        /// </summary>
        public void SetAllPolicies(List<SharedAccessPolicy> policies)
        {
            if (policies != null)
            {
                AllPolicies.RaiseListChangedEvents = false;
                try
                {
                    foreach (var p in policies)
                        AllPolicies.Add(p);
                }
                finally
                {
                    AllPolicies.RaiseListChangedEvents = true;
                    AllPolicies.ResetBindings();
                }
            }
        }

        public TablePolicyModel(
            List<SharedAccessPolicy> policies,
            SharedAccessPolicy selectedPolicy,
            IStorageAccount account,
            string tableName)
        {
            this.AllPolicies = new BindingList<SharedAccessPolicy>();
            SetAllPolicies(policies);
            this.SelectedPolicy = selectedPolicy;
            this.StorageAccount = account;
            this.TableName = tableName;
        }
    }
}
