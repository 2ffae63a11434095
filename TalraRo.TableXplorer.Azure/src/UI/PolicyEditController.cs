/*
 * Creates the edit model from the given shared access policy and exposes it through a read-only
 * Model property.
 */
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.UI {
  class PolicyEditController {
    public PolicyEditModel Model { get; private set; }

    public PolicyEditController(SharedAccessPolicy policy) {
      Model = new PolicyEditModel(policy);
    }
  }
}
