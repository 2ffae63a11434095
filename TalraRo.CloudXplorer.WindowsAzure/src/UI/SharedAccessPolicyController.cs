using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    /// <summary>
    /// Controller for the shared access policy form.
    /// </summary>
    internal class SharedAccessPolicyController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SharedAccessPolicyController"/> class.
        /// </summary>
        /// <param name="policies">The policies.</param>
        public SharedAccessPolicyController(List<SharedAccessPolicy> policies)
        {
            // Policies are cloned so edits in the form change only the copies until the caller
            // takes the model back; a null list starts empty.
            var clonedPolicies = policies == null
                                     ? new List<SharedAccessPolicy>()
                                     : policies.Select(p => (SharedAccessPolicy) p.Clone()).ToList();

            Model = new SharedAccessPolicyModel(clonedPolicies);
        }

        /// <summary>
        /// Gets the control model.
        /// </summary>
        /// <value>The control model.</value>
        public SharedAccessPolicyModel Model { get; private set; }

        /// <summary>
        /// Removes the policy.
        /// </summary>
        /// <param name="index">The index to remove.</param>
        public void RemovePolicy(int index)
        {
            // The index must lie within Model.Policies; an index out of range throws.
            Model.Policies.RemoveAt(index);
        }

        /// <summary>
        /// Edits an existing policy.
        /// </summary>
        /// <param name="index">The index of the policy to edit.</param>
        public bool EditPolicy(int index)
        {
            // The form is given the stored policy itself; the list entry is replaced only when the
            // user confirms with OK, and cancelling returns false.
            using(var form = new PolicyEditForm(Model.Policies[index]))
            {
                if(form.ShowDialog() == DialogResult.OK)
                {
                    Model.Policies[index] = form.Controller.Model.Policy;
                    // The entry is replaced in place, which may not raise a change event for bound
                    // controls, so ResetItem notifies them to refresh that row.
                    Model.Policies.ResetItem(index);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a new policy.
        /// </summary>
        public bool AddPolicy()
        {
            // New policies start now in UTC with read permission, and are added only when the
            // dialog returns OK.
            var form = new PolicyEditForm(new SharedAccessPolicy
            {
                StartTime = System.DateTime.UtcNow,
                Permissions = SharedAccessPermissions.Read
            });

            using(form)
            {
                if(form.ShowDialog() == DialogResult.OK)
                {
                    Model.Policies.Add(form.Controller.Model.Policy);
                    return true;
                }
            }

            return false;
        }
    }
}
