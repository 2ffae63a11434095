/*
 * Fills a storage account's queue-services tree node with one child per queue when the node is
 * expanded. Without a valid license it adds a single expired node and stops. Otherwise
 * PopulateNode gets two delegates: one lists the queues through the account's connection, and the
 * other receives that result and adds one child per queue.
 */
using System.Collections.Generic;
using System.Linq;
using TalraRo.AzureXplorer.Services.QueueService;
using VSXtra;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("Queues")]
    public sealed class StorageQueuesNode : AzureHierarchyNode
    {
        public StorageQueuesNode(StorageAccountHierarchyManager manager)
            : base(manager, Resources.QueueServices)
        { }

        protected override void OnBeforeExpanded()
        {
            base.OnBeforeExpanded();

            // The license check returns before any queue listing, so the expired marker is the
            // only child.
            if (!Licensing.Helpers.LicenseHelper.HasValidLicense())
            {
                this.AddChild(new ExpiredNode(this.ManagerNode));
                return;
            }

            this.PopulateNode(
                () =>
                    {
                        var account = ((StorageAccountHierarchyManager)this.ManagerNode).Connection.ToStorageAccount();

                        var storage = new QueueStorage(account);

                        var result = storage.ListQueues();

                        return result == null ? null : result.ToList();
                    },
                result =>
                    {
                        this.BeginUpdate();

                        try
                        {
                            // The cast matches the list the first delegate builds with ToList.
                            foreach (Queue queue in (List<Queue>)result)
                            {
                                this.AddChild(new StorageQueueNode(this.ManagerNode, queue));
                            }
                        }
                        finally
                        {
                            // EndUpdate is in finally so the update opened above is always closed,
                            // even if adding a child throws.
                            this.EndUpdate();
                            this.ManagerNode.UIHierarchyWindow.ExpandNode(this.ManagerNode, this.HierarchyId, false);
                        }
                    });
        }
    }
}
