/*
 * Holds the policy edited by PolicyEditForm. The setter is public so the form can swap in the
 * rebuilt policy when OK is clicked.
 */
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class PolicyEditModel
    {
        public SharedAccessPolicy Policy { get; set; }

        public PolicyEditModel(SharedAccessPolicy policy)
        {
            this.Policy = policy;
        }
    }
}
