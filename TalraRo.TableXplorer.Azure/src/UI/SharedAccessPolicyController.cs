/*
 * Edits a working copy of a shared access policy list. The constructor clones each policy into a
 * SharedAccessPolicyModel. Add, edit and remove change only that copy, and adding or editing opens
 * a PolicyEditForm dialog. AddPolicy and EditPolicy return true only when the dialog ends with OK.
 */
namespace TalraRo.TableXplorer.Azure.UI
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using TalraRo.TableXplorer.Azure.Infrastructure;

    class SharedAccessPolicyController
    {
        public SharedAccessPolicyController(List<SharedAccessPolicy> policies)
        {
            // A null list becomes an empty one. Cloning keeps edits from reaching the caller's
            // policy instances.
            var localPolicies = policies == null
                ? new List<SharedAccessPolicy>()
                : policies.Select(p => (SharedAccessPolicy)p.Clone()).ToList();

            this.Model = new SharedAccessPolicyModel(localPolicies);
        }

        public SharedAccessPolicyModel Model { get; private set; }

        public void RemovePolicy(int index)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            this.Model.Policies.RemoveAt(index);
        }

        public bool EditPolicy(int index)
        {
            using (var form = new PolicyEditForm(this.Model.Policies[index]))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.Model.Policies[index] = form.Controller.Model.Policy;
                    // ResetItem raises a change notification for that position, so bound controls
                    // show the replaced policy.
                    this.Model.Policies.ResetItem(index);

                    return true;
                }

                return false;
            }
        }

        public bool AddPolicy()
        {
            // A new policy starts at the current UTC time with only Query permission.
            using (var form = new PolicyEditForm(new SharedAccessPolicy
            {
                StartTime = System.DateTime.UtcNow,
                Permissions = SharedAccessPermissions.Query
            }))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.Model.Policies.Add(form.Controller.Model.Policy);

                    return true;
                }

                return false;
            }
        }
    }
}
