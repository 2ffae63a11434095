/*
 * Carries a container's public access level and its shared access policies, which the container
 * maps to and from the storage client's permission types.
 */
using System;
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure {
    [Serializable]
    public class ContainerPermissions {
        public ContainerAccessControl PublicAccess { get; set; }
        public List<SharedAccessPolicy> SharedAccessPolicies { get; private set; }

        public ContainerPermissions() {
            // Created once here, so callers add policies to this list rather than replace it.
            SharedAccessPolicies = new List<SharedAccessPolicy>();
        }
    }
}
