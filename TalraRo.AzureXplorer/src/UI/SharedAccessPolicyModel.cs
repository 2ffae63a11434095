using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using TalraRo.AzureXplorer.Services;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class SharedAccessPolicyModel
    {
        public BindingList<SharedAccessPolicy> Policies { get; private set; }

        public PolicyKind PolicyKind { get; private set; }

        public SharedAccessPolicyModel(List<SharedAccessPolicy> policies, PolicyKind kind)
        {
            Policies = new BindingList<SharedAccessPolicy>(policies);
            PolicyKind = kind;
        }
    }
}
