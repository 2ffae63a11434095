/*
 * Builds the model for the policy list dialog from each policy's Clone() result rather than the
 * caller's instances. A null list becomes an empty one, so the form never has to check for null.
 */
using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class SharedAccessPolicyController
    {
        public SharedAccessPolicyModel Model { get; private set; }

        public SharedAccessPolicyController(List<SharedAccessPolicy> policies, bool isReadOnly)
        {
            List<SharedAccessPolicy> clones = policies == null
                                                  ? new List<SharedAccessPolicy>()
                                                  : policies.Select(p => (SharedAccessPolicy)p.Clone()).ToList();
            this.Model = new SharedAccessPolicyModel(clones, isReadOnly);
        }
    }
}
