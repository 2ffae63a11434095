using System.Collections.Generic;
using System.Linq;
using TalraRo.AzureXplorer.Services.ManagementService;
using TalraRo.Licensing.Helpers;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("HostedServices")]
    public sealed class HostedServicesNode : AzureHierarchyNode
    {
        public HostedServicesNode(SubscriptionHierarchyManager manager)
            : base(manager, Resources.HostedServiceServices)
        {
        }

        protected override void OnBeforeExpanded()
        {
            base.OnBeforeExpanded();

            if (!LicenseHelper.HasValidLicense())
            {
                this.AddChild(new ExpiredNode(this.ManagerNode));
                return;
            }

            this.PopulateNode(() =>
            {
                var svc = new HostedServiceService(((SubscriptionHierarchyManager)this.ManagerNode).Subscription);
                return svc.List().ToList();
            },
            result =>
            {
                foreach (HostedService hostedService in (List<HostedService>)result)
                {
                    this.AddChild(new HostedServiceNode(this.ManagerNode, hostedService));
                }
            });
        }
    }

    [HierarchyIcon("SqlServers")]
    public sealed class SqlServersNode : AzureHierarchyNode
    {
        public SqlServersNode(SubscriptionHierarchyManager manager)
            : base(manager, Resources.SqlServersServices)
        {
        }

        protected override void OnBeforeExpanded()
        {
            base.OnBeforeExpanded();

            if (!LicenseHelper.HasValidLicense())
            {
                this.AddChild(new ExpiredNode(this.ManagerNode));
                return;
            }

            this.PopulateNode(() =>
            {
                var svc = new SqlAzureService(((SubscriptionHierarchyManager)this.ManagerNode).Subscription);
                return svc.ListServers().ToList();
            },
            result =>
            {
                foreach (SqlAzureServer server in (List<SqlAzureServer>)result)
                {
                    this.AddChild(new SqlServerNode(this.ManagerNode, server));
                }
            });
        }
    }
}
