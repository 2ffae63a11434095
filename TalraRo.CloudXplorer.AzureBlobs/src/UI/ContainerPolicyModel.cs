/*
 * Holds the policy dialog's state: the container to query, the chosen policy and a BindingList of
 * policies that the form mirrors into its ListView.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using Container = TalraRo.CloudXplorer.AzureBlobs.Infrastructure.Container;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class ContainerPolicyModel
    {
        public Container Container { get; private set; }

        public SharedAccessPolicy SelectedPolicy { get; set; }

        public BindingList<SharedAccessPolicy> AllPolicies { get; private set; }

        /// <summary>
        /// Notifications are switched off during the adds and then restored in finally, so
        /// listeners get one Reset instead of an ItemAdded per policy, even when an add throws. A
        /// null list leaves AllPolicies unchanged.
        /// </summary>
        public void SetAllPolicies(List<SharedAccessPolicy> policies)
        {
            if (policies != null)
            {
                this.AllPolicies.RaiseListChangedEvents = false;
                try
                {
                    foreach (SharedAccessPolicy sap in policies)
                    {
                        this.AllPolicies.Add(sap);
                    }
                }
                finally
                {
                    this.AllPolicies.RaiseListChangedEvents = true;
                    this.AllPolicies.ResetBindings();
                }
            }
        }

        public ContainerPolicyModel(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Container container)
        {
            // AllPolicies must exist before SetAllPolicies runs, because that method writes into
            // it.
            this.AllPolicies = new BindingList<SharedAccessPolicy>();
            this.SetAllPolicies(policies);
            this.SelectedPolicy = selectedPolicy;
            this.Container = container;
        }
    }
}
