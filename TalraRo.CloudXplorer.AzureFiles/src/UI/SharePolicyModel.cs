/*
 * Holds the share policy dialog's state: the share, every policy as a BindingList, and the chosen
 * policy. SetAllPolicies adds with change events off, then raises one Reset so listeners rebuild
 * once rather than once per item; a null list adds nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class SharePolicyModel
    {
        public Share Share { get; private set; }
        public SharedAccessPolicy SelectedPolicy { get; set; }
        public BindingList<SharedAccessPolicy> AllPolicies { get; private set; }

        public void SetAllPolicies(List<SharedAccessPolicy> policies)
        {
            if (policies != null)
            {
                AllPolicies.RaiseListChangedEvents = false;
                try
                {
                    foreach (var p in policies)
                    {
                        AllPolicies.Add(p);
                    }
                }
                finally
                {
                    AllPolicies.RaiseListChangedEvents = true;
                    AllPolicies.ResetBindings();
                }
            }
        }

        public SharePolicyModel(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Share share)
        {
            // The list must exist before SetAllPolicies adds into it.
            AllPolicies = new BindingList<SharedAccessPolicy>();
            SetAllPolicies(policies);
            SelectedPolicy = selectedPolicy;
            Share = share;
        }
    }
}
