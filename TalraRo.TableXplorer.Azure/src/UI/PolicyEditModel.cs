/*
 * Holds the shared access policy being edited; both the constructor and later replacements go
 * through SetPolicy, the only writer of Policy.
 */
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.UI {
    internal class PolicyEditModel {
        public SharedAccessPolicy Policy { get; private set; }

        public PolicyEditModel(SharedAccessPolicy policy) {
            SetPolicy(policy);
        }

        public void SetPolicy(SharedAccessPolicy policy) {
            Policy = policy;
        }
    }
}
