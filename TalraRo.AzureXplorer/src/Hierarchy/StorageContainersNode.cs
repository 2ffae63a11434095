/*
 * A tree node for the blob containers of one storage account, filled when it is about to expand.
 * Without a valid license it gets a single ExpiredNode child and loads nothing. Otherwise
 * PopulateNode gets two delegates. The first lists the containers through BlobStorage, and the
 * second adds a StorageContainerNode for each one and then expands this node.
 */
using System.Collections.Generic;
using System.Linq;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.BlobService;
using TalraRo.Licensing.Helpers;
using VSXtra;
using VSXtra.Hierarchy;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("NetDrive")]
    public sealed class StorageContainersNode : AzureHierarchyNode
    {
        public StorageContainersNode(StorageAccountHierarchyManager manager)
            : base(manager, Resources.BlobServices)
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

            this.PopulateNode(delegate
            {
                IStorageAccount account = ((StorageAccountHierarchyManager)this.ManagerNode).Connection.ToStorageAccount();
                IEnumerable<Container> containers = new BlobStorage(account).ListContainers(null);
                // ToList runs the listing inside the first delegate, so the second delegate only
                // walks a finished list.
                return containers != null ? containers.ToList() : null;
            }, delegate(object result)
            {
                this.BeginUpdate();
                try
                {
                    foreach (Container container in (List<Container>)result)
                    {
                        this.AddChild(new StorageContainerNode(this.ManagerNode, container));
                    }
                }
                finally
                {
                    // This sits in finally so the update always ends and the node expands, even if
                    // adding a child throws.
                    this.EndUpdate();
                    this.ManagerNode.UIHierarchyWindow.ExpandNode(this.ManagerNode, this.HierarchyId, false);
                }
            });
        }
    }
}
