/*
 * Holds the policy being edited; the form's OK handler replaces Policy with a newly built object.
 */
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;

namespace TalraRo.CloudXplorer.AzureFiles.UI {
    internal class PolicyEditModel {
        public SharedAccessPolicy Policy { get; set; }

        public PolicyEditModel(SharedAccessPolicy policy) {
            this.Policy = policy;
        }
    }
}
