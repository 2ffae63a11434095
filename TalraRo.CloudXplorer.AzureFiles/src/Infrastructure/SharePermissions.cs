/*
 * Wraps a list of shared access policies that starts empty and can only be replaced from inside
 * the class.
 */
using System;
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    [Serializable]
    public class SharePermissions
    {
        public List<SharedAccessPolicy> SharedAccessPolicies { get; private set; }

        public SharePermissions()
        {
            SharedAccessPolicies = new List<SharedAccessPolicy>();
        }
    }
}
