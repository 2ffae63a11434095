/*
 * Defines explorer tree nodes for a SQL Azure server, the traffic profile and affinity group
 * folders, a Service Bus rule, a service namespace root and a placeholder. Each caption comes from
 * a static helper that runs inside the base constructor call, so a null argument throws
 * ArgumentNullException before the node body runs. The two folder nodes fill themselves when
 * expanded. After a license check, each hands PopulateNode two delegates: a loader that builds a
 * service from the manager's subscription and lists its items, and a callback that turns each
 * returned item into a child node.
 */
using System;
using System.Linq;

using VSXtra.Hierarchy;

using Microsoft.ServiceBus.Messaging;

using TalraRo.AzureXplorer.Services.ManagementService;
using TalraRo.AzureXplorer.Metadata;
using TalraRo.AzureXplorer.Common;
using TalraRo.Licensing.Helpers;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("SqlServer")]
    public sealed class SqlServerNode : AzureHierarchyNode
    {
        /// <summary>
        /// The same object whose ToString supplied the node's caption.
        /// </summary>
        public SqlAzureServer Server { get; private set; }

        public SqlServerNode(IHierarchyManager manager, SqlAzureServer server)
            : base(manager, GetServerName(server))
        {
            this.Server = server;
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before this.Server is assigned.
        /// </summary>
        private static string GetServerName(SqlAzureServer server)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            return server.ToString();
        }
    }

    [HierarchyBitmap("TrafficProfiles")]
    public sealed class TrafficProfilesNode : AzureHierarchyNode
    {
        public TrafficProfilesNode(SubscriptionHierarchyManager manager)
            : base(manager, Resources.TrafficProfileServices)
        {
        }

        /// <summary>
        /// Runs the base expansion logic first. Then it either adds a single ExpiredNode and stops,
        /// so no service call is made without a valid license, or it starts loading the profiles.
        /// </summary>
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
                // Relies on ManagerNode being the SubscriptionHierarchyManager passed to the
                // constructor.
                var svc = new TrafficProfileService(((SubscriptionHierarchyManager)this.ManagerNode).Subscription);
                // ToList makes the loader return a List<TrafficProfile>, which is exactly what the
                // callback below casts to; returning any other type here would make that cast
                // throw InvalidCastException.
                return svc.List().ToList();
            },
            result =>
            {
                foreach (TrafficProfile ns in (System.Collections.Generic.List<TrafficProfile>)result)
                {
                    this.AddChild(new TrafficProfileNode(this.ManagerNode, ns));
                }
            });
        }
    }

    [HierarchyIcon("Affinity")]
    public sealed class AffinityGroupsNode : AzureHierarchyNode
    {
        public AffinityGroupsNode(SubscriptionHierarchyManager manager)
            : base(manager, Resources.AffinityGroupServices)
        {
        }

        /// <summary>
        /// Same flow as the traffic profile folder: license check, then a loader for affinity
        /// groups and one child node per group.
        /// </summary>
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
                var svc = new AffinityGroupService(((SubscriptionHierarchyManager)this.ManagerNode).Subscription);
                return svc.List().ToList();
            },
            result =>
            {
                // The cast matches the List<AffinityGroup> that the loader above returns through
                // ToList.
                foreach (AffinityGroup ns in (System.Collections.Generic.List<AffinityGroup>)result)
                {
                    this.AddChild(new AffinityGroupNode(this.ManagerNode, ns));
                }
            });
        }
    }

    [HierarchyBitmap("ServiceBusRule")]
    public sealed class ServiceNamespaceRuleNode : AzureHierarchyNode
    {
        public TopicDescription Topic { get; private set; }

        public SubscriptionDescription Subscription { get; private set; }

        public RuleDescription Rule { get; private set; }

        public ServiceNamespaceRuleNode(
            IHierarchyManager manager
            , TopicDescription topic
            , SubscriptionDescription subscription
            , RuleDescription rule
        ) : base(manager, GetCaption(rule))
        {
            this.Topic = topic;
            this.Subscription = subscription;
            this.Rule = rule;
        }

        /// <summary>
        /// Runs before the constructor body, so a null rule fails here and Rule is never null once
        /// the node exists.
        /// </summary>
        private static string GetCaption(RuleDescription rule)
        {
            if (rule == null)
            {
                throw new ArgumentNullException("rule");
            }

            return rule.Name;
        }

        /// <summary>
        /// Builds a new metadata object on each read. A filter text comes only from a
        /// CorrelationFilter (its CorrelationId) or a SqlFilter (its SqlExpression), and an action
        /// text only from a SqlRuleAction; any other filter or action type, or none, leaves that
        /// value null. Example: a rule with SqlFilter "Priority &gt; 3" and no SqlRuleAction gives
        /// Filter "Priority &gt; 3" and Action null.
        /// </summary>
        public override object Selection
        {
            get
            {
                string filter = null;

                if (this.Rule.Filter is CorrelationFilter)
                {
                    filter = ((CorrelationFilter)this.Rule.Filter).CorrelationId;
                }
                else if (this.Rule.Filter is SqlFilter)
                {
                    filter = ((SqlFilter)this.Rule.Filter).SqlExpression;
                }

                string action = null;
                if (this.Rule.Action is SqlRuleAction)
                {
                    action = ((SqlRuleAction)this.Rule.Action).SqlExpression;
                }

                return new ServiceBusRuleMetadata()
                {
                    Name = this.Rule.Name,
                    Filter = filter,
                    Action = action,
                };
            }
        }
    }

    public sealed class ServiceNamespaceRootNode : AzureHierarchyNode
    {
        /// <summary>
        /// The connection is read only for its name and is not kept by the node.
        /// </summary>
        public ServiceNamespaceRootNode(ServiceNamespaceHierarchyManager manager, IServiceNamespaceProperties connection)
            : base(manager, GetNamespaceName(connection))
        {
        }

        private static string GetNamespaceName(IServiceNamespaceProperties connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            return connection.Name;
        }
    }

    [HierarchyBitmap("Subscriptions")]
    public sealed class NotLoadedNode : HierarchyNode
    {
        /// <summary>
        /// Uses the fixed caption "Not loaded"; the second overload lets the caller choose the
        /// text.
        /// </summary>
        public NotLoadedNode(IHierarchyManager manager)
            : base(manager, "Not loaded")
        {
        }

        public NotLoadedNode(IHierarchyManager manager, string caption)
            : base(manager, caption)
        {
        }
    }
}
