/*
 * Tree node that lists a subscription's storage accounts as child nodes when expanded. When no
 * valid license is found, it shows a single expired node instead.
 */
using System.Linq;
using TalraRo.AzureXplorer.Services.ManagementService;
using TalraRo.Licensing.Helpers;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIconAttribute("Servers")]
    public sealed class SubscriptionStorageAccountsNode : AzureHierarchyNode
    {
        #region ctor

        public SubscriptionStorageAccountsNode(SubscriptionHierarchyManager manager)
            : base(manager, Resources.SubscriptionStorageServices)
        {
        }

        #endregion

        #region Overrides

        protected override void OnBeforeExpanded()
        {
            base.OnBeforeExpanded();

            // Returns before fetching, so no storage service call is made without a license.
            if (!LicenseHelper.HasValidLicense())
            {
                this.AddChild(new ExpiredNode(this.ManagerNode));
                return;
            }
            
            // The first delegate fetches the accounts and materializes them with ToList. The
            // second casts its result back to List<SubscriptionStorageAccount>, so the two must
            // agree on that type.
            this.PopulateNode(() =>
            {
                var rpc = new SubscriptionStorageAccountService(((SubscriptionHierarchyManager)this.ManagerNode).Subscription);
                return rpc.List().ToList();
            }, result =>
            {
                foreach (var item in ((System.Collections.Generic.List<SubscriptionStorageAccount>)result))
                {
                    this.AddChild(new SubscriptionStorageAccountNode(this.ManagerNode, item));
                }
            });
        }

        #endregion
    }
}
