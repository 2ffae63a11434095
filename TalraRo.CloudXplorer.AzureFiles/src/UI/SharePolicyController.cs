/*
 * Wraps a SharePolicyModel built from a share's policy list, and refreshes that list from the
 * share's access control list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using TalraRo.CloudXplorer.AzureFiles.Infrastructure;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class SharePolicyController
    {
        public SharePolicyModel Model { get; private set; }

        public SharePolicyController(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Share share)
        {
            this.Model = new SharePolicyModel(policies, selectedPolicy, share);
        }

        public async Task LoadPoliciesAsync(Share share)
        {
            SharePermissions permissions = await Task.Run(async () => await share.GetAclAsync());

            if (permissions != null)
            {
                // Only policies with no expiry, or with an expiry later than the current UTC time,
                // are kept; e.g. one that expired yesterday is dropped. A null result leaves the
                // model untouched.
                this.Model.SetAllPolicies(permissions.SharedAccessPolicies.Where(sap => !sap.ExpiryTime.HasValue || sap.ExpiryTime.Value > DateTime.UtcNow).ToList());
            }
        }
    }
}
