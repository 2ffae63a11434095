/*
 * Holds view models for shared access policy dialogs: a container's policy list with a selected
 * entry, a plain policy list, and one policy being edited. Policy lists are wrapped in BindingList
 * so that bound controls follow changes.
 */
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class ContainerPolicyModel
    {
        public Container Container { get; private set; }

        public SharedAccessPolicy SelectedPolicy { get; set; }

        public BindingList<SharedAccessPolicy> AllPolicies { get; private set; }

        /// <summary>
        /// A null list is ignored; other items are appended to AllPolicies without clearing what it
        /// already holds.
        /// </summary>
        public void SetAllPolicies(List<SharedAccessPolicy> policies)
        {
            if (policies == null)
            {
                return;
            }

            // Events are muted while adding, so bound controls get one reset instead of one event
            // per item; finally restores them even if an add throws.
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

        public ContainerPolicyModel(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Container container)
        {
            // Must exist before SetAllPolicies runs, since that method adds to it.
            AllPolicies = new BindingList<SharedAccessPolicy>();
            SetAllPolicies(policies);

            SelectedPolicy = selectedPolicy;
            Container = container;
        }
    }

    [Obfuscation(Feature = "properties renaming")]
    internal class SharedAccessPolicyModel
    {
        public BindingList<SharedAccessPolicy> Policies { get; private set; }

        public SharedAccessPolicyModel(List<SharedAccessPolicy> policies)
        {
            Policies = new BindingList<SharedAccessPolicy>();
            // There is no null guard, so callers must pass a list.
            foreach (var p in policies)
            {
                Policies.Add(p);
            }
        }
    }

    [Obfuscation(Feature = "properties renaming")]
    internal class PolicyEditModel
    {
        public SharedAccessPolicy Policy { get; private set; }

        public PolicyEditModel(SharedAccessPolicy policy)
        {
            SetPolicy(policy);
        }

        /// <summary>
        /// Replaces the reference only; no change event is raised.
        /// </summary>
        public void SetPolicy(SharedAccessPolicy policy)
        {
            Policy = policy;
        }
    }
}
