using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// The stored access policies edited in the policy list dialog.
    /// </summary>
    internal class SharedAccessPolicyModel
    {
        public SharedAccessPolicyModel(List<SharedAccessPolicy> policies)
        {
            Policies = new BindingList<SharedAccessPolicy>(policies);
        }

        public BindingList<SharedAccessPolicy> Policies { get; private set; }
    }
}
