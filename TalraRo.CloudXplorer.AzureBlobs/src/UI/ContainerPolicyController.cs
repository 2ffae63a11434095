/*
 * Fetches a container's access control list and passes its unexpired shared access policies into
 * the model that the policy dialog watches. The model is created from the caller's policies,
 * selection and container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using Container = TalraRo.CloudXplorer.AzureBlobs.Infrastructure.Container;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class ContainerPolicyController
    {
        public ContainerPolicyModel Model { get; private set; }

        public ContainerPolicyController(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Container container)
        {
            this.Model = new ContainerPolicyModel(policies, selectedPolicy, container);
        }

        public async Task LoadPoliciesAsync(Container container)
        {
            // Task.Run sends the ACL request to the thread pool. The await inside
            // LoadPoliciesAsync resumes on the caller's UI context, so the model's list events
            // fire on the UI thread.
            ContainerPermissions permissions = await Task.Run(async () => await container.GetAclAsync());
            if (permissions != null)
            {
                // Keeps policies that have no expiry or an expiry later than the current UTC time.
                // A null ACL leaves the model unchanged. SetAllPolicies appends, so callers clear
                // the list first.
                this.Model.SetAllPolicies(permissions.SharedAccessPolicies.Where(sap => !sap.ExpiryTime.HasValue || sap.ExpiryTime.Value > DateTime.UtcNow).ToList());
            }
        }
    }
}
