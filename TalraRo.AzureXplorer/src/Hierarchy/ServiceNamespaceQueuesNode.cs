/*
 * Tree node listing the queues of a Service Bus namespace. Children are loaded on the first
 * expansion. If the license check fails, a single ExpiredNode is added and nothing is fetched.
 * Otherwise PopulateNode gets two delegates: one fetches and sorts the queues, and the other turns
 * the returned list into child nodes.
 */
using System.Collections.Generic;
using System.Linq;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.Licensing.Helpers;
using VSXtra.Hierarchy;
using VSXtra;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("Queues")]
    public sealed class ServiceNamespaceQueuesNode : AzureHierarchyNode
    {
        public ServiceNamespaceQueuesNode(ServiceNamespaceHierarchyManager manager)
            : base(manager, Resources.QueueServices)
        {
        }

        protected override void OnBeforeExpanded()
        {
            base.OnBeforeExpanded();

            if (!LicenseHelper.HasValidLicense())
            {
                AddChild(new ExpiredNode(ManagerNode));
                return;
            }

            PopulateNode(
                () =>
                {
                    var connection = ((ServiceNamespaceHierarchyManager)ManagerNode).Connection;
                    var manager = ServiceBusHelper.CreateNamespaceManager(connection);
                    var result = manager.GetQueues();

                    // A null answer is passed on as null. Otherwise queues are sorted by path with
                    // the default string comparison, for example "alpha" before "beta".
                    return result == null ? null : result.OrderBy(x => x.Path).ToList();
                },
                (result) =>
                {
                    BeginUpdate();
                    try
                    {
                        // The cast matches the List<QueueDescription> that the fetch delegate
                        // returns.
                        foreach (var queue in (List<Microsoft.ServiceBus.Messaging.QueueDescription>)result)
                        {
                            AddChild(new ServiceNamespaceQueueNode(ManagerNode, queue));
                        }
                    }
                    finally
                    {
                        // Runs in finally, so the update batch is closed and the node expanded
                        // even if adding a child throws.
                        EndUpdate();
                        ManagerNode.UIHierarchyWindow.ExpandNode(ManagerNode, HierarchyId, false);
                    }
                });
        }
    }
}
