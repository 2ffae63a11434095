/*
 * Holds the policies being edited in a BindingList, so the form is notified of every change,
 * together with the read-only flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class SharedAccessPolicyModel
    {
        public bool IsReadOnly { get; private set; }

        public BindingList<SharedAccessPolicy> Policies { get; private set; }

        public SharedAccessPolicyModel(List<SharedAccessPolicy> policies, bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            // Entries are added one by one to a new list, so adding or removing here leaves the
            // caller's List unchanged.
            Policies = new BindingList<SharedAccessPolicy>();
            foreach (SharedAccessPolicy policy in policies)
            {
                Policies.Add(policy);
            }
        }
    }
}
