/*
 * Holds a container's shared access policies in a bindable list, along with the policy currently
 * selected. The constructor creates the list before filling it, because SetAllPolicies adds into
 * it.
 */
namespace TalraRo.AzureXplorer.UI {
  using System.Collections.Generic;
  using System.ComponentModel;
  using TalraRo.AzureXplorer.Services;
  using TalraRo.AzureXplorer.Services.BlobService;
  using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

  [System.Reflection.Obfuscation(Feature = "properties renaming")]
  class ContainerPolicyModel {
    public Container Container { get; private set; }
    public SharedAccessPolicy SelectedPolicy { get; set; }
    public BindingList<SharedAccessPolicy> AllPolicies { get; private set; }

    /// <summary>
    /// Appends rather than replaces, so a second call keeps the entries added earlier; a null list
    /// does nothing. List-change events are off during the loop and are restored in finally,
    /// followed by one ResetBindings. Bound controls therefore refresh once, even when an Add
    /// throws.
    /// </summary>
    public void SetAllPolicies(List<SharedAccessPolicy> policies) {
      if (policies != null) {
        this.AllPolicies.RaiseListChangedEvents = false;
        try {
          foreach (var policy in policies) {
            this.AllPolicies.Add(policy);
          }
        }
        finally {
          this.AllPolicies.RaiseListChangedEvents = true;
          this.AllPolicies.ResetBindings();
        }
      }
    }

    public ContainerPolicyModel(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Container container) {
      this.AllPolicies = new BindingList<SharedAccessPolicy>();
      this.SetAllPolicies(policies);
      this.SelectedPolicy = selectedPolicy;
      this.Container = container;
    }
  }
}
