using System;
using System.Linq;
using Microsoft.ServiceBus.Messaging;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Metadata;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    /// <summary>
    /// A subscription of a Service Bus topic; its children are the subscription's rules.
    /// </summary>
    [HierarchyBitmap("ServiceBusSubscription")]
    public sealed class ServiceNamespaceSubscriptionNode : AzureHierarchyNode
    {
        public TopicDescription Topic { get; private set; }

        public SubscriptionDescription Subscription { get; private set; }

        public ServiceNamespaceSubscriptionNode(IHierarchyManager manager, TopicDescription topic, SubscriptionDescription subscription)
            : base(manager, GetCaption(subscription))
        {
            Topic = topic;
            Subscription = subscription;
            AddChild(new NotLoadedNode(ManagerNode));
        }

        static string GetCaption(SubscriptionDescription subscription)
        {
            if (subscription == null)
                throw new ArgumentNullException("subscription");

            return subscription.Name;
        }

        protected override void OnBeforeExpanded()
        {
            base.OnBeforeExpanded();

            PopulateNode(() =>
            {
                var nsmanager = ServiceBusHelper.CreateNamespaceManager(((ServiceNamespaceHierarchyManager)ManagerNode).Connection);
                var rules = nsmanager.GetRules(Topic.Path, Subscription.Name);
                return rules != null ? rules.OrderBy(x => x.Name).ToList() : null;
            }, result =>
            {
                foreach (RuleDescription rule in (System.Collections.Generic.List<RuleDescription>)result)
                    AddChild(new ServiceNamespaceRuleNode(ManagerNode, Topic, Subscription, rule));
            });
        }

        public override object Selection
        {
            get
            {
                return new ServiceBusSubscriptionMetadata()
                {
                    Name = Subscription.Name,
                    RequiresSession = Subscription.RequiresSession,
                    BatchedOperations = Subscription.EnableBatchedOperations,
                    DeadLetteringOnMessageExpiration = Subscription.EnableDeadLetteringOnMessageExpiration,
                    DeadLetteringOnFilterExceptions = Subscription.EnableDeadLetteringOnFilterEvaluationExceptions,
                    MessageCount = Subscription.MessageCount,
                    MessageTimeToLive = Subscription.DefaultMessageTimeToLive,
                    LockDuration = Subscription.LockDuration
                };
            }
        }
    }
}
