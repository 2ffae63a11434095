/*
 * Builds a SharedAccessPolicyModel from the read-only flag and a new list holding each given
 * policy's Clone, so the model never holds the caller's list. A null list gives an empty model
 * list.
 */
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace TalraRo.CloudXplorer.AzureFiles.UI {
    internal class SharedAccessPolicyController {
        public SharedAccessPolicyModel Model { get; private set; }

        public SharedAccessPolicyController(List<SharedAccessPolicy> policies, bool isReadOnly) {
            var clonedPolicies = policies == null ? new List<SharedAccessPolicy>() : policies.Select(p => (SharedAccessPolicy)p.Clone()).ToList();
            this.Model = new SharedAccessPolicyModel(clonedPolicies, isReadOnly);
        }
    }
}
