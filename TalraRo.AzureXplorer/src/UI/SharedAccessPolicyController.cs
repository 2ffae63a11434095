/*
 * Lets the user add, edit and remove shared access policies of one kind on copies of the given
 * policies. The original objects stay untouched until a caller reads the model. Edits and
 * additions go through a modal PolicyEditForm and are applied only when the form closes with OK.
 */
using System.Collections.Generic;
using System.Linq;
using TalraRo.AzureXplorer.Services;

namespace TalraRo.AzureXplorer.UI
{
    internal class SharedAccessPolicyController
    {
        public SharedAccessPolicyController(List<SharedAccessPolicy> policies, PolicyKind kind)
        {
            // A null list becomes an empty one, and each policy is cloned so dialog edits change
            // only these copies.
            List<SharedAccessPolicy> clonedPolicies = policies == null
                ? new List<SharedAccessPolicy>()
                : policies.Select(p => (SharedAccessPolicy) p.Clone()).ToList();

            Model = new SharedAccessPolicyModel(clonedPolicies, kind);
        }

        public SharedAccessPolicyModel Model { get; private set; }

        public void RemovePolicy(int index)
        {
            Model.Policies.RemoveAt(index);
        }

        public bool EditPolicy(int index)
        {
            using(PolicyEditForm form = new PolicyEditForm(Model.Policies[index], Model.PolicyKind))
            {
                if(form.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
                {
                    // The form's result policy replaces the entry, and ResetItem refreshes
                    // controls bound to that position.
                    Model.Policies[index] = form.Controller.Model.Policy;
                    Model.Policies.ResetItem(index);
                    return true;
                }
                return false;
            }
        }

        public bool AddPolicy()
        {
            // New policies start at the current UTC time with read permission only.
            using(PolicyEditForm form = new PolicyEditForm(new SharedAccessPolicy { StartTime = System.DateTime.UtcNow, Permissions = SharedAccessPermissions.Read }, Model.PolicyKind))
            {
                if(form.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
                {
                    Model.Policies.Add(form.Controller.Model.Policy);
                    return true;
                }
                return false;
            }
        }
    }
}
