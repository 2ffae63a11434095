/*
 * Holds a read-only flag and a BindingList filled, in list order, with the given policies. The
 * policies argument must not be null, because the foreach over it would throw
 * NullReferenceException.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class SharedAccessPolicyModel
    {
        public bool IsReadOnly { get; private set; }

        public BindingList<SharedAccessPolicy> Policies { get; private set; }

        public SharedAccessPolicyModel(List<SharedAccessPolicy> policies, bool isReadOnly)
        {
            this.IsReadOnly = isReadOnly;

            this.Policies = new BindingList<SharedAccessPolicy>();
            foreach (SharedAccessPolicy policy in policies)
            {
                this.Policies.Add(policy);
            }
        }
    }
}
