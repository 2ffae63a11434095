/*
 * Model for choosing a shared access policy on a queue: it holds the queue, the selected policy
 * and a bindable list of every policy offered.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.QueueService;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class QueuePolicyModel
    {
        public Queue Queue { get; private set; }

        public SharedAccessPolicy SelectedPolicy { get; set; }

        public BindingList<SharedAccessPolicy> AllPolicies { get; private set; }

        /// <summary>
        /// Appends to the list rather than replacing it, and ignores null; change events are turned
        /// off while adding so bound controls get one reset instead of one event per policy.
        /// </summary>
        public void SetAllPolicies(List<SharedAccessPolicy> policies)
        {
            if (policies != null)
            {
                AllPolicies.RaiseListChangedEvents = false;

                try
                {
                    foreach (SharedAccessPolicy policy in policies)
                        AllPolicies.Add(policy);
                }
                finally
                {
                    // Restored in finally so an exception while adding cannot leave change events
                    // switched off.
                    AllPolicies.RaiseListChangedEvents = true;
                    AllPolicies.ResetBindings();
                }
            }
        }

        public QueuePolicyModel(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Queue queue)
        {
            // Must be created before SetAllPolicies runs, which adds to it.
            AllPolicies = new BindingList<SharedAccessPolicy>();

            SetAllPolicies(policies);

            SelectedPolicy = selectedPolicy;
            Queue = queue;
        }
    }
}
