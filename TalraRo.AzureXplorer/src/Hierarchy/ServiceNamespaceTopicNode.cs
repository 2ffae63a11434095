/*
 * Tree node for one Service Bus topic, which lists the topic's subscriptions as child nodes once
 * the node is expanded. The constructor adds a placeholder child so the node can be expanded.
 * Expanding hands PopulateNode a loader, which reads the subscriptions through a namespace manager
 * built from the manager node's connection and sorts them by name. It also hands it a handler,
 * which adds one subscription node per result and re-expands this node. Selection exposes the
 * topic's settings as a metadata object.
 */
using System;
using System.Linq;
using Microsoft.ServiceBus.Messaging;
using Microsoft.VisualStudio.Shell.Interop;
using VSXtra;
using VSXtra.Hierarchy;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Metadata;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("Queue")]
    public sealed class ServiceNamespaceTopicNode : AzureHierarchyNode
    {
        public TopicDescription Topic { get; private set; }

        public ServiceNamespaceTopicNode(IHierarchyManager manager, TopicDescription topic)
            : base(manager, GetCaption(topic))
        {
            Topic = topic;
            // Gives the node a child before anything is loaded, so the tree offers it as
            // expandable.
            AddChild(new NotLoadedNode(ManagerNode));
        }

        /// <summary>
        /// Static because it runs inside the base(...) call, so a null topic is rejected before the
        /// base constructor runs.
        /// </summary>
        static string GetCaption(TopicDescription queue)
        {
            if (queue == null) 
                throw new ArgumentNullException("queue");

            return queue.Path;
        }

        protected override void OnBeforeExpanded()
        {
            base.OnBeforeExpanded();

            PopulateNode(() =>
            {
                // The cast requires this node to sit under a ServiceNamespaceHierarchyManager; any
                // other manager throws InvalidCastException.
                IServiceNamespaceProperties properties=((ServiceNamespaceHierarchyManager) ManagerNode).Connection;

                var nsmanager = ServiceBusHelper.CreateNamespaceManager(properties);

                var subscriptions = nsmanager.GetSubscriptions(Topic.Path);

                // Sorting here yields subscriptions in name order, for example "audit", "billing",
                // "orders", whatever order the service returned them in.
                return subscriptions != null ? subscriptions.OrderBy(x => x.Name).ToList() : null;
            }, result =>
            {
                // Batches the child additions; EndUpdate sits in finally so the batch is closed
                // even if adding a child throws.
                BeginUpdate();

                try
                {
                    foreach (SubscriptionDescription subscription in (System.Collections.Generic.List<SubscriptionDescription>)result)
                        AddChild(new ServiceNamespaceSubscriptionNode(ManagerNode,Topic,subscription));
                }
                finally
                {
                    EndUpdate();
                    // Expands the node again once the children are in place.
                    ManagerNode.UIHierarchyWindow.ExpandNode(ManagerNode, HierarchyId, false);
                }
            });
        }

        public override object Selection {
            get 
            {
                return new ServiceBusTopicMetadata()
                {
                    Path = Topic.Path,
                    RequiresDuplicateDetection=Topic.RequiresDuplicateDetection,
                    BatchedOperations=Topic.EnableBatchedOperations,
                    MaxSize=Topic.MaxSizeInMegabytes,
                    Size=Topic.SizeInBytes/1024/1024,
                    DuplicateDetectionHistoryTimeWindow = Topic.DuplicateDetectionHistoryTimeWindow,
                    MessageTimeToLive = Topic.DefaultMessageTimeToLive
                };
            }
        }
    }
}
