/*
 * Wraps a shared access policy in the PolicyEditModel that the policy edit form reads and updates.
 */
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;

namespace TalraRo.CloudXplorer.AzureFiles.UI {
    internal class PolicyEditController  {
        public PolicyEditModel Model { get; private set; }

        public PolicyEditController(SharedAccessPolicy policy) {
            this.Model = new PolicyEditModel(policy);
        }
    }
}
