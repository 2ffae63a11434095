/*
 * Wraps the policy handed to the edit dialog in a PolicyEditModel, which the form reads on load
 * and replaces on OK.
 */
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class PolicyEditController
    {
        public PolicyEditModel Model { get; private set; }

        public PolicyEditController(SharedAccessPolicy policy)
        {
            this.Model = new PolicyEditModel(policy);
        }
    }
}
