/*
 * Keeps the policies shown by the policy dialog in a BindingList wrapped around the given list.
 * Additions, edits and removals land in that list and raise ListChanged for the form. IsReadOnly
 * is fixed at construction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class SharedAccessPolicyModel
    {
        public BindingList<SharedAccessPolicy> Policies { get; private set; }
        public bool IsReadOnly { get; private set; }

        public SharedAccessPolicyModel(List<SharedAccessPolicy> policies, bool isReadOnly)
        {
            this.Policies = new BindingList<SharedAccessPolicy>(policies);
            this.IsReadOnly = isReadOnly;
        }
    }
}
