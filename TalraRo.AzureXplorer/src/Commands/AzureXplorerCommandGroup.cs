/*
 * Defines the menu commands of a tree-based explorer tool window as nested handler classes, each
 * tagged with a command id and built on BaseCommandHandler. OnQueryStatus decides from the
 * selected tree node whether a command is enabled, and often whether it is visible, and OnExecute
 * acts on that node. Refresh-style code lists containers, tables, queues, management resources or
 * Service Bus entities on a BackgroundWorker, then matches the fetched names against the node's
 * current children on completion. Add handlers show a dialog and attach the created item as a
 * child node. Account, subscription and namespace handlers nest a hierarchy manager under a new
 * node, persist the parent's children, and, when modifying, reset loaded child lists to a
 * NotLoadedNode placeholder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VSXtra.Commands;
using VSXtra.Hierarchy;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Commands
{
    /// <summary>
    /// The GUID is the command set that the numeric CommandId values of the nested handlers belong
    /// to. The Delete handler is the exception: it names the shell's standard command set in its
    /// own attribute. Changing this GUID detaches every numeric id below from the menu entries that
    /// refer to it.
    /// </summary>
    [Guid("562B0146-2B3A-4258-96C2-0FFDFD15f89E")]
    internal class AzureXplorerCommandGroup : CommandGroup<AzureXplorerPackage>
    {
        #region About
        /// <summary>
        /// Shows the about form. The command ignores the selection entirely and is enabled in every
        /// state, so it works even with nothing selected in the tree.
        /// </summary>
        [CommandId(8194)]
        public class About : BaseCommandHandler
        {
            /// <summary>
            /// Enabled unconditionally. Visible is left at whatever the command definition sets.
            /// </summary>
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                command.Enabled = true;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                // The wait cursor is set before the form is constructed, so it covers any delay
                // while the form loads.
                VsUIShell.SetWaitCursor();

                // The using block disposes the form once DialogHelper.ShowDialog returns, that is,
                // after the modal dialog has closed.
                using (var form = new TalraRo.AzureXplorer.UI.AboutForm())
                {
                    TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(form);
                }
            }
        }
        #endregion

        #region Refresh
        /// <summary>
        /// Reloads the children of a list node that has already been expanded. OnExecute picks one
        /// Refresh* method by the node's runtime type. Each method starts its own BackgroundWorker
        /// and returns at once, so the command finishes before any data arrives. If a refresh
        /// fails, the node keeps the children it had.
        /// </summary>
        [CommandId(4354)]
        public class Refresh : BaseCommandHandler
        {
            /// <summary>
            /// Gets the storage connection from the node's manager on the calling thread. It lists
            /// every container in the background, then merges the result into the existing
            /// StorageContainerNode children by container name: it removes children the server no
            /// longer reports and adds the ones it newly reports.
            /// </summary>
            private void RefreshContainers(TalraRo.AzureXplorer.Hierarchy.StorageContainersNode node)
            {
                // Precondition: the node's manager is a StorageAccountHierarchyManager, otherwise
                // this cast throws before any work starts. The connection is read here, so the
                // background lambda only uses this captured value and not the hierarchy.
                var connection = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection;

                var worker = new BackgroundWorker();
                // Runs on a thread-pool thread. ToList materialises the listing inside DoWork, so
                // any deferred enumeration or paging of the service call happens here rather than
                // on the UI thread later.
                worker.DoWork += (sender, e) =>
                    {
                        var storage = new TalraRo.AzureXplorer.Services.BlobService.BlobStorage(connection.ToStorageAccount());
                        e.Result = storage.ListContainers(null).ToList();
                    };

                // RunWorkerCompleted is raised through the synchronization context that was
                // current when RunWorkerAsync was called. When the command runs on the UI thread,
                // the tree changes below therefore happen on that thread too.
                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        // Error is tested first because reading Result after DoWork threw rethrows
                        // that exception. On any failure, or a null result, the tree is left as it
                        // was and the user is not told.
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            // The cast must match what DoWork stored, a List of Container, which
                            // ToList produced.
                            var containers = (List<TalraRo.AzureXplorer.Services.BlobService.Container>)e.Result;
                            // Names are compared ignoring case under the current culture, so a
                            // server container named Logs matches an existing child whose
                            // container is named logs, and that child is kept.
                            var newContainers = containers.ToDictionary(bc => bc.Name, bc => bc, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.StorageContainerNode>();
                            // The foreach casts every child to StorageContainerNode. A loaded
                            // container list is therefore expected to hold only container nodes,
                            // which the Refresh status check supports by staying disabled while
                            // the NotLoadedNode placeholder is first.
                            foreach (TalraRo.AzureXplorer.Hierarchy.StorageContainerNode child in node.Children)
                            {
                                if (!newContainers.ContainsKey(child.Container.Name))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            // Removals are collected first and applied in this second loop,
                            // because removing from node.Children while the first loop enumerates
                            // it would modify the sequence under the enumerator.
                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // The lookup of current names is built after the removals, so it holds
                            // only survivors. Example: the tree has a and b, the server reports b
                            // and c. Node a is removed, node b stays with its old Container
                            // object, and c is added as a new node.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.StorageContainerNode>().Select(n => n.Container).ToDictionary(bc => bc.Name, bc => bc, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var container in containers)
                            {
                                if (!children.ContainsKey(container.Name))
                                {
                                    // New nodes are appended in the order the server listed them,
                                    // after the children that survived.
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.StorageContainerNode(node.ManagerNode, container));
                                }
                            }

                            // InvalidateItem is called once, after both the removal and the
                            // addition passes, rather than once per change.
                            node.InvalidateItem();
                        }
                    };

                // RunWorkerAsync returns immediately; nothing after this line waits for the
                // listing.
                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Uses the same remove-then-add reconcile as RefreshContainers. The table service
            /// returns plain names rather than data objects, so existing children are matched by
            /// their Caption.
            /// </summary>
            private void RefreshTables(TalraRo.AzureXplorer.Hierarchy.StorageTablesNode node)
            {
                var connection = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        // The TableStorage instance is created inside DoWork from the captured
                        // connection, so it exists only on the worker thread for this one listing.
                        var storage = new TalraRo.AzureXplorer.Services.TableService.TableStorage(connection.ToStorageAccount());
                        e.Result = storage.ListTables().ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            // Each table name maps to itself; the dictionary serves only as a
                            // case-insensitive lookup of the fetched names.
                            var tables = (List<string>)e.Result;
                            var newTables = tables.ToDictionary(t => t, t => t, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.StorageTableNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.StorageTableNode child in node.Children)
                            {
                                // A child is kept when its caption matches a fetched name ignoring
                                // case. A caption that differs from every server name in more than
                                // case removes the child.
                                if (!newTables.ContainsKey(child.Caption))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // Current children are keyed by Caption as well. A name that survives
                            // the removal pass therefore never gets a second node.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.StorageTableNode>().ToDictionary(t => t.Caption, t => t.Caption, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var table in tables)
                            {
                                if (!children.ContainsKey(table))
                                {
                                    // Each new StorageTableNode is built from the manager and the
                                    // name string alone.
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.StorageTableNode(node.ManagerNode, table));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Lists the account's queues in the background and reconciles the StorageQueueNode
            /// children by Queue.Name, with the same two passes as containers.
            /// </summary>
            private void RefreshQueues(TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode node)
            {
                var connection = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        var storage = new TalraRo.AzureXplorer.Services.QueueService.QueueStorage(connection.ToStorageAccount());
                        // ToList keeps the full queue listing on the worker thread before the
                        // result is handed back.
                        e.Result = storage.ListQueues().ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            // The cast type must match the List of Queue that DoWork stored.
                            var queues = (List<TalraRo.AzureXplorer.Services.QueueService.Queue>)e.Result;
                            var newQueues = queues.ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.StorageQueueNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.StorageQueueNode child in node.Children)
                            {
                                // Compares against the name inside each existing node's Queue
                                // object, not against the node caption.
                                if (!newQueues.ContainsKey(child.Queue.Name))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // Built after removal, so every remaining queue name appears once;
                            // fetched queues missing from this lookup become new nodes.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.StorageQueueNode>().Select(n => n.Queue).ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var queue in queues)
                            {
                                if (!children.ContainsKey(queue.Name))
                                {
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.StorageQueueNode(node.ManagerNode, queue));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Unlike the storage refreshes, this takes the subscription from a
            /// SubscriptionHierarchyManager and reconciles TrafficProfileNode children by profile
            /// name.
            /// </summary>
            private void RefreshTrafficProfiles(TalraRo.AzureXplorer.Hierarchy.TrafficProfilesNode node)
            {
                // Precondition: the node's manager is a SubscriptionHierarchyManager; the cast
                // fails otherwise.
                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        // A new TrafficProfileService is created per refresh on the worker thread,
                        // from the subscription captured above.
                        var service = new TalraRo.AzureXplorer.Services.ManagementService.TrafficProfileService(subscription);
                        e.Result = service.List().ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            var trafficProfiles = (List<TalraRo.AzureXplorer.Services.ManagementService.TrafficProfile>)e.Result;
                            // Fetched profiles are keyed by Name, ignoring case under the current
                            // culture.
                            var newTrafficProfiles = trafficProfiles.ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.TrafficProfileNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.TrafficProfileNode child in node.Children)
                            {
                                if (!newTrafficProfiles.ContainsKey(child.TrafficProfile.Name))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // Existing profiles are keyed the same way, so the add pass skips any
                            // profile already shown.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.TrafficProfileNode>().Select(n => n.TrafficProfile).ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var trafficProfile in trafficProfiles)
                            {
                                if (!children.ContainsKey(trafficProfile.Name))
                                {
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.TrafficProfileNode(node.ManagerNode, trafficProfile));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Reconciles AffinityGroupNode children with the subscription's affinity groups by
            /// name, listing them through AffinityGroupService in the background.
            /// </summary>
            private void RefreshAffinityGroups(TalraRo.AzureXplorer.Hierarchy.AffinityGroupsNode node)
            {
                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        var service = new TalraRo.AzureXplorer.Services.ManagementService.AffinityGroupService(subscription);
                        e.Result = service.List().ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            var affinityGroups = (List<TalraRo.AzureXplorer.Services.ManagementService.AffinityGroup>)e.Result;
                            // The lookup of fetched groups decides which existing children survive
                            // the removal pass.
                            var newAffinityGroups = affinityGroups.ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.AffinityGroupNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.AffinityGroupNode child in node.Children)
                            {
                                if (!newAffinityGroups.ContainsKey(child.AffinityGroup.Name))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // Surviving nodes keep their original AffinityGroup objects; a refresh
                            // does not replace the data held by nodes that already exist.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.AffinityGroupNode>().Select(n => n.AffinityGroup).ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var affinityGroup in affinityGroups)
                            {
                                if (!children.ContainsKey(affinityGroup.Name))
                                {
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.AffinityGroupNode(node.ManagerNode, affinityGroup));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Reconciles SubscriptionStorageAccountNode children with the storage accounts that
            /// SubscriptionStorageAccountService lists for the subscription, matching by account
            /// name.
            /// </summary>
            private void RefreshSubscriptionStorageAccounts(TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountsNode node)
            {
                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        var service = new TalraRo.AzureXplorer.Services.ManagementService.SubscriptionStorageAccountService(subscription);
                        e.Result = service.List().ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            var storageAccounts = (List<TalraRo.AzureXplorer.Services.ManagementService.SubscriptionStorageAccount>)e.Result;
                            // Fetched accounts are keyed by Name, ignoring case.
                            var newStorageAccounts = storageAccounts.ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode child in node.Children)
                            {
                                if (!newStorageAccounts.ContainsKey(child.StorageAccount.Name))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // Existing nodes are keyed by the Name of their StorageAccount object,
                            // after removal.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode>().Select(n => n.StorageAccount).ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var storageAccount in storageAccounts)
                            {
                                if (!children.ContainsKey(storageAccount.Name))
                                {
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode(node.ManagerNode, storageAccount));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Reconciles HostedServiceNode children with the subscription's hosted services by
            /// name, using HostedServiceService in the background.
            /// </summary>
            private void RefreshHostedServices(TalraRo.AzureXplorer.Hierarchy.HostedServicesNode node)
            {
                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        var service = new TalraRo.AzureXplorer.Services.ManagementService.HostedServiceService(subscription);
                        e.Result = service.List().ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            var hostedServices = (List<TalraRo.AzureXplorer.Services.ManagementService.HostedService>)e.Result;
                            // Fetched services are keyed by Name, ignoring case.
                            var newHostedServices = hostedServices.ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.HostedServiceNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.HostedServiceNode child in node.Children)
                            {
                                if (!newHostedServices.ContainsKey(child.HostedService.Name))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // The current names are collected after the removal pass, so only
                            // services that are truly new get nodes.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.HostedServiceNode>().Select(n => n.HostedService).ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var hostedService in hostedServices)
                            {
                                if (!children.ContainsKey(hostedService.Name))
                                {
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.HostedServiceNode(node.ManagerNode, hostedService));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Reconciles SqlServerNode children with the servers returned by
            /// SqlAzureService.ListServers, matching on Server.Name.
            /// </summary>
            private void RefreshSqlServers(TalraRo.AzureXplorer.Hierarchy.SqlServersNode node)
            {
                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        var service = new TalraRo.AzureXplorer.Services.ManagementService.SqlAzureService(subscription);
                        e.Result = service.ListServers().ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            var servers = (List<TalraRo.AzureXplorer.Services.ManagementService.SqlAzureServer>)e.Result;
                            // Fetched servers are keyed by name, ignoring case.
                            var newServers = servers.ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.SqlServerNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.SqlServerNode child in node.Children)
                            {
                                if (!newServers.ContainsKey(child.Server.Name))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // Remaining servers are keyed by name; any fetched server not found
                            // here gets a new node.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.SqlServerNode>().Select(n => n.Server).ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var server in servers)
                            {
                                if (!children.ContainsKey(server.Name))
                                {
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.SqlServerNode(node.ManagerNode, server));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Reconciles the Service Bus queue nodes of a namespace. Service Bus descriptions are
            /// identified by Path, so both lookups are keyed by Path rather than by a name.
            /// </summary>
            private void RefreshServiceBusQueues(TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueuesNode node)
            {
                // Precondition: the manager is a ServiceNamespaceHierarchyManager; its Connection
                // carries the namespace settings used below.
                var ns = ((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager)node.ManagerNode).Connection;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        // The namespace manager is created inside DoWork from the captured
                        // connection, so it lives only on the worker thread.
                        var nsm = TalraRo.AzureXplorer.Helpers.ServiceBusHelper.CreateNamespaceManager(ns);
                        e.Result = nsm.GetQueues().ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            var queues = (List<Microsoft.ServiceBus.Messaging.QueueDescription>)e.Result;
                            // Fetched QueueDescription objects are keyed by Path, ignoring case
                            // under the current culture.
                            var newQueues = queues.ToDictionary(cq => cq.Path, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueueNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueueNode child in node.Children)
                            {
                                if (!newQueues.ContainsKey(child.Queue.Path))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // Existing nodes are keyed by the Path of their Queue description.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueueNode>().Select(n => n.Queue).ToDictionary(cq => cq.Path, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var queue in queues)
                            {
                                if (!children.ContainsKey(queue.Path))
                                {
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueueNode(node.ManagerNode, queue));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Reconciles topic nodes of a namespace with the TopicDescription list from the
            /// namespace manager, keyed by Path.
            /// </summary>
            private void RefreshServiceBusTopics(TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicsNode node)
            {
                var ns = ((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager)node.ManagerNode).Connection;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        var nsm = TalraRo.AzureXplorer.Helpers.ServiceBusHelper.CreateNamespaceManager(ns);
                        e.Result = nsm.GetTopics().ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            var topics = (List<Microsoft.ServiceBus.Messaging.TopicDescription>)e.Result;
                            // Fetched topics are keyed by Path, ignoring case.
                            var newTopics = topics.ToDictionary(cq => cq.Path, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode child in node.Children)
                            {
                                if (!newTopics.ContainsKey(child.Topic.Path))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // The add pass creates nodes only for topic paths absent after the
                            // removal pass.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode>().Select(n => n.Topic).ToDictionary(cq => cq.Path, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var topic in topics)
                            {
                                if (!children.ContainsKey(topic.Path))
                                {
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode(node.ManagerNode, topic));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Refreshes one topic node's children, which are the Service Bus subscriptions of that
            /// topic, matched by subscription Name.
            /// </summary>
            private void RefreshServiceBusTopic(TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode node)
            {
                var ns = ((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager)node.ManagerNode).Connection;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        var nsm = TalraRo.AzureXplorer.Helpers.ServiceBusHelper.CreateNamespaceManager(ns);
                        // node.Topic.Path is read from the worker thread, through the node
                        // captured by the lambda, to select whose subscriptions are listed.
                        e.Result = nsm.GetSubscriptions(node.Topic.Path).ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            var subscriptions = (List<Microsoft.ServiceBus.Messaging.SubscriptionDescription>)e.Result;
                            // Fetched subscriptions are keyed by Name, ignoring case.
                            var newSubscriptions = subscriptions.ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode child in node.Children)
                            {
                                if (!newSubscriptions.ContainsKey(child.Subscription.Name))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // Existing subscription nodes are keyed by the Name of their
                            // Subscription description.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode>().Select(n => n.Subscription).ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var subscription in subscriptions)
                            {
                                if (!children.ContainsKey(subscription.Name))
                                {
                                    // Each new subscription node also receives the parent topic,
                                    // so it can address its entity through both topic and
                                    // subscription.
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode(node.ManagerNode, node.Topic, subscription));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Refreshes one Service Bus subscription node's children, its rules, which are listed
            /// by topic path and subscription name and matched by rule Name.
            /// </summary>
            private void RefreshServiceBusSubscription(TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode node)
            {
                var ns = ((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager)node.ManagerNode).Connection;
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        var nsm = TalraRo.AzureXplorer.Helpers.ServiceBusHelper.CreateNamespaceManager(ns);
                        // The topic path and subscription name both come from the node, so the
                        // rules fetched belong to exactly this subscription.
                        e.Result = nsm.GetRules(node.Topic.Path, node.Subscription.Name).ToList();
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error == null && e.Result != null)
                        {
                            VsUIShell.SetWaitCursor();

                            var rules = (List<Microsoft.ServiceBus.Messaging.RuleDescription>)e.Result;
                            // Fetched rules are keyed by Name, ignoring case.
                            var newRules = rules.ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            var toRemove = new List<TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceRuleNode>();
                            foreach (TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceRuleNode child in node.Children)
                            {
                                if (!newRules.ContainsKey(child.Rule.Name))
                                {
                                    toRemove.Add(child);
                                }
                            }

                            foreach (var child in toRemove)
                            {
                                node.RemoveChild(child);
                            }

                            // Existing rule nodes are keyed by the Name of their Rule description.
                            var children = node.Children.Cast<TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceRuleNode>().Select(n => n.Rule).ToDictionary(cq => cq.Name, cq => cq, StringComparer.CurrentCultureIgnoreCase);
                            foreach (var rule in rules)
                            {
                                if (!children.ContainsKey(rule.Name))
                                {
                                    // New rule nodes carry topic, subscription and rule, the same
                                    // triple that AddServiceBusRule passes.
                                    node.AddChild(new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceRuleNode(node.ManagerNode, node.Topic, node.Subscription, rule));
                                }
                            }

                            node.InvalidateItem();
                        }
                    };

                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Enabled only for the twelve list node types that have a Refresh* method, and only
            /// when their first child is not the NotLoadedNode placeholder. An empty loaded list
            /// has a null FirstChild, which is not a NotLoadedNode, so it is enabled. A null
            /// selection fails every type test, so FirstChild is never read. Visible is not set.
            /// </summary>
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.StorageTablesNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.StorageContainersNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.AffinityGroupsNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountsNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.HostedServicesNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.SqlServersNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueuesNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicsNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode) ||
                                  node is TalraRo.AzureXplorer.Hierarchy.TrafficProfilesNode && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode);
            }

            /// <summary>
            /// Dispatches on the runtime type through an if/else chain with one branch per Refresh*
            /// method. A node of any other type does nothing. Each branch only starts a worker.
            /// </summary>
            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var rootNode = this.SelectedNode;

                if (rootNode is TalraRo.AzureXplorer.Hierarchy.StorageContainersNode)
                {
                    this.RefreshContainers((TalraRo.AzureXplorer.Hierarchy.StorageContainersNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.StorageTablesNode)
                {
                    this.RefreshTables((TalraRo.AzureXplorer.Hierarchy.StorageTablesNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode)
                {
                    this.RefreshQueues((TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.AffinityGroupsNode)
                {
                    this.RefreshAffinityGroups((TalraRo.AzureXplorer.Hierarchy.AffinityGroupsNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountsNode)
                {
                    this.RefreshSubscriptionStorageAccounts((TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountsNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.HostedServicesNode)
                {
                    this.RefreshHostedServices((TalraRo.AzureXplorer.Hierarchy.HostedServicesNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.SqlServersNode)
                {
                    this.RefreshSqlServers((TalraRo.AzureXplorer.Hierarchy.SqlServersNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueuesNode)
                {
                    this.RefreshServiceBusQueues((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueuesNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicsNode)
                {
                    this.RefreshServiceBusTopics((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicsNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode)
                {
                    this.RefreshServiceBusTopic((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode)
                {
                    this.RefreshServiceBusSubscription((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode)rootNode);
                }
                else if (rootNode is TalraRo.AzureXplorer.Hierarchy.TrafficProfilesNode)
                {
                    this.RefreshTrafficProfiles((TalraRo.AzureXplorer.Hierarchy.TrafficProfilesNode)rootNode);
                }
            }
        }

        /// <summary>
        /// Inherits all of Refresh under a second command id and overrides nothing, so both
        /// commands share the same status and execute behaviour.
        /// </summary>
        [CommandId(8193)]
        public class ToolbarRefresh : Refresh
        {
        }
        #endregion

        #region ClearTableData
        /// <summary>
        /// Deletes every entity in the selected table and keeps the table. The work runs inside an
        /// HourGlassForm callback that pages through the table, deletes each page in batches
        /// grouped by partition key, and reports progress text through the worker it is given.
        /// </summary>
        [CommandId(4374)]
        public class ClearTableData : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                // Visible and Enabled are set together, so on any other node the item is hidden
                // rather than greyed out.
                command.Enabled = command.Visible = node is TalraRo.AzureXplorer.Hierarchy.StorageTableNode;
            }

            /// <summary>
            /// Builds a new data-service context from the account's storage account on each call.
            /// Pages and delete attempts each get their own context instead of sharing one.
            /// </summary>
            private static TalraRo.AzureXplorer.Services.TableService.TableStorageDataServiceContext CreateContext(TalraRo.AzureXplorer.IStorageAccountProperties account)
            {
                return new TalraRo.AzureXplorer.Services.TableService.TableStorageDataServiceContext(account.ToStorageAccount());
            }

            /// <summary>
            /// Deletes one group of entities that the caller has already limited to a single
            /// partition key and at most 100 entities. It tries a batch save first. If that fails
            /// with a non-critical exception, it deletes each entity on its own, ignoring
            /// non-critical per-entity failures, so the method can return with some entities still
            /// in the table.
            /// </summary>
            private static void DeleteBatch(TalraRo.AzureXplorer.IStorageAccountProperties account, string tableName, List<TalraRo.AzureXplorer.Services.TableService.TableEntity> entities)
            {
                // Try delete as a batch
                var accountContext = CreateContext(account);

                try
                {
                    // Every entity is queued against tableName in the one context, so the single
                    // SaveBatchChangesWithRetries call below submits them together.
                    for (int i = 0; i < entities.Count; i++)
                    {
                        accountContext.DeleteEntity(tableName, entities[i]);
                    }

                    accountContext.SaveBatchChangesWithRetries();
                }
                catch (Exception exception)
                {
                    // Critical exceptions, as ExceptionHelper judges them, leave DeleteBatch and
                    // the work callback. Anything else switches to deleting entities one by one.
                    if (TalraRo.AzureXplorer.Helpers.ExceptionHelper.IsExceptionCritical(exception))
                    {
                        throw;
                    }

                    // Try delete one at a time
                    for (int i = 0; i < entities.Count; i++)
                    {
                        try
                        {
                            // A new context for each entity keeps each save limited to the one
                            // delete queued on it. It does not include the deletes still queued in
                            // the context whose batch save failed.
                            accountContext = CreateContext(account);
                            accountContext.DeleteEntity(tableName, entities[i]);
                            accountContext.SaveChangesWithRetries();
                        }
                        catch (Exception innerException)
                        {
                            // The same rule applies per entity: critical failures propagate, other
                            // failures skip that entity and move on to the next.
                            if (TalraRo.AzureXplorer.Helpers.ExceptionHelper.IsExceptionCritical(innerException))
                            {
                                throw;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Asks for confirmation, with Yes as the default button, then gives the paging and
            /// deleting loop to an HourGlassForm. The callback passed to Run reports any error once
            /// the work is over.
            /// </summary>
            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                // The as-cast gives null on other node types. The code depends on OnQueryStatus
                // making the command available only on a StorageTableNode.
                var node = this.SelectedNode as TalraRo.AzureXplorer.Hierarchy.StorageTableNode;

                if (VsMessageBox.Show(Resources.SureToClearTableData, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                {
                    return;
                }

                // The table name is the node caption. Both it and the connection are read on the
                // calling thread, before the work callback runs.
                var tableName = node.Caption;
                var account = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection;

                // Create a work context
                TalraRo.AzureXplorer.Common.UI.HourGlassForm form = new TalraRo.AzureXplorer.Common.UI.HourGlassForm();
                // The callback receives a worker with ReportProgress and CancellationPending, in
                // the BackgroundWorker pattern, and uses the captured tableName and account for
                // all work.
                form.WorkCallback = (worker, e) =>
                    {
                        // Just say hi so WaitCursor is shown
                        int entitiesDeleted = 0;

                        worker.ReportProgress(0, Resources.DeletingEntities);

                        // Continuation tokens: both start null for the first page, ExecuteRaw
                        // fills them through its ref parameters after each page, and the loop ends
                        // once no next partition key comes back.
                        string nextRowKey = null;
                        string nextPartitionKey = null;

                        do
                        {
                            // Get a bunch of entities...
                            worker.ReportProgress(0, Resources.RetrievingEntities);

                            // A new context for each page, so state from earlier pages does not
                            // carry over.
                            var ctx = CreateContext(account);

                            // Development storage is detected on every page; on it the $select
                            // projection below is left out.
                            var isDevStorage = account.ToStorageAccount().IsDevStorage;

                            // Query must use this because Partition and/or RowKey are not populated, otherwise you cannot
                            // delete the TableEntity because the ETag has not been populated.
                            string relativeQuery = string.Format(CultureInfo.InvariantCulture, "/{0}()", tableName);

                            if (!isDevStorage)
                            {
                                // Outside development storage the projection asks for only
                                // PartitionKey and RowKey for each entity.
                                relativeQuery += "?$select=PartitionKey,RowKey&";
                            }

                            // The continuation part is added only from the second page on, when
                            // the previous page returned a partition key.
                            if (!string.IsNullOrEmpty(nextPartitionKey))
                            {
                                if (!isDevStorage)
                                {
                                    relativeQuery += "&";
                                }
                                else
                                {
                                    relativeQuery += "?";
                                }

                                relativeQuery += "NextPartitionKey=" + nextPartitionKey;

                                // NextRowKey is appended only when there is also a
                                // NextPartitionKey, since it sits inside that branch.
                                if (!string.IsNullOrEmpty(nextRowKey))
                                {
                                    relativeQuery += "&NextRowKey=" + nextRowKey;
                                }
                            }

                            // The page is copied into a List so it can be indexed and counted. The
                            // same call updates nextPartitionKey and nextRowKey for the loop
                            // condition.
                            var list = new List<TalraRo.AzureXplorer.Services.TableService.TableEntity>(ctx.ExecuteRaw<TalraRo.AzureXplorer.Services.TableService.TableEntity>(new Uri(relativeQuery, UriKind.Relative), ref nextPartitionKey, ref nextRowKey));
                            // Cancellation is checked after each fetch and before each DeleteBatch
                            // call. Returning ends the callback and keeps the deletes already
                            // done.
                            if (worker.CancellationPending)
                            {
                                return;
                            }

                            // ...and delete them...
                            worker.ReportProgress(0, Resources.DeletingEntities);

                            // ...in batches of 100
                            if (list.Count > 0)
                            {
                                // Capacity 128 is above the 100-entity limit, so the list never
                                // needs to grow while a batch fills.
                                var batch = new List<TalraRo.AzureXplorer.Services.TableService.TableEntity>(128);
                                // Holds the partition key of the last entity added to the current
                                // batch; null before the first entity.
                                string partitionKey = null;
                                for (int i = 0; i < list.Count; i++)
                                {
                                    var entity = list[i];
                                    // The current batch is flushed before adding the entity when
                                    // it already holds 100 entities, or when the entity's
                                    // partition key differs from the previous one, because a table
                                    // batch may only target one partition. Keys A, A, B, B, B give
                                    // batches AA then BBB. 250 entities all in A give 100, 100 and
                                    // 50.
                                    if (batch.Count == 100 || (batch.Count > 0 && !string.Equals(partitionKey, entity.PartitionKey, StringComparison.CurrentCulture)))
                                    {
                                        if (worker.CancellationPending)
                                        {
                                            return;
                                        }

                                        DeleteBatch(account, tableName, batch);
                                        entitiesDeleted += batch.Count;
                                        // The running total is formatted into the progress text
                                        // after every flush.
                                        worker.ReportProgress(0, string.Format(CultureInfo.CurrentCulture, Resources.DeletingEntitiesWithCount, entitiesDeleted));
                                        // Clear reuses the same list, so the capacity reserved
                                        // above is kept for the next batch.
                                        batch.Clear();
                                    }

                                    batch.Add(entity);
                                    partitionKey = entity.PartitionKey;
                                }

                                // Flushes the last partial batch. Any non-empty page leaves at
                                // least one entity here, because the loop adds an entity after
                                // every flush.
                                if (batch.Count > 0)
                                {
                                    if (worker.CancellationPending)
                                    {
                                        return;
                                    }

                                    DeleteBatch(account, tableName, batch);
                                    entitiesDeleted += batch.Count;
                                    worker.ReportProgress(0, string.Format(CultureInfo.CurrentCulture, Resources.DeletingEntitiesWithCount, entitiesDeleted));
                                }
                            }
                        }
                        while (!string.IsNullOrEmpty(nextPartitionKey));
                    };

                // Runs once the work is over. The form is disposed here, and its Error is read
                // only when DialogResult is Abort, which this code treats as the failure signal.
                form.Run(() =>
                    {
                        var error = form.DialogResult == DialogResult.Abort ? form.Error : null;
                        form.Dispose();
                        if (error != null)
                        {
                            // Shows the inner exception's message when there is one, since the
                            // reported error may wrap the real failure; otherwise it shows the
                            // error's own message.
                            VsMessageBox.Show((error.InnerException ?? error).Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    });
            }
        }
        #endregion

        #region DeleteAll
        /// <summary>
        /// Deletes every container, table or queue of the selected storage list after a
        /// confirmation that defaults to No. The deletes run synchronously inside OnExecute, one
        /// service call per item, and each matching child leaves the tree as soon as its delete
        /// returns.
        /// </summary>
        [CommandId(4372)]
        public class DeleteAll : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                // Shown and enabled together, and only on the three storage list nodes handled in
                // OnExecute.
                command.Enabled = command.Visible = node is TalraRo.AzureXplorer.Hierarchy.StorageContainersNode ||
                                                    node is TalraRo.AzureXplorer.Hierarchy.StorageTablesNode ||
                                                    node is TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode;
            }

            /// <summary>
            /// Lists containers from the server, not from the tree, so containers never loaded into
            /// the tree are deleted too. A tree child is removed only when one matches.
            /// </summary>
            private static void DeleteAllContainers(TalraRo.AzureXplorer.Hierarchy.StorageContainersNode node)
            {
                var account = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection;
                var storage = new TalraRo.AzureXplorer.Services.BlobService.BlobStorage(account.ToStorageAccount());

                try
                {
                    foreach (var container in storage.ListContainers(null))
                    {
                        storage.DeleteContainer(container.Name);

                        // Children are matched by type and by Caption ignoring case, so the
                        // NotLoadedNode placeholder is never picked. With an unloaded list nothing
                        // matches and the placeholder stays.
                        var child = node.Children.FirstOrDefault(x => x is TalraRo.AzureXplorer.Hierarchy.StorageContainerNode && container.Name.Equals(x.Caption, StringComparison.CurrentCultureIgnoreCase));

                        if (child != null)
                        {
                            node.RemoveChild(child);
                        }
                    }

                    node.InvalidateItem();
                }
                catch (Exception ex)
                {
                    // Any exception, from listing or from a delete, ends the loop. Items already
                    // deleted stay deleted and off the tree, the rest remain, InvalidateItem is
                    // skipped, and the message is shown.
                    VsMessageBox.Show(ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            /// <summary>
            /// Same flow for tables. Table names are plain strings, so the name itself is compared
            /// with each child caption.
            /// </summary>
            private static void DeleteAllTables(TalraRo.AzureXplorer.Hierarchy.StorageTablesNode node)
            {
                var account = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection;
                var storage = new TalraRo.AzureXplorer.Services.TableService.TableStorage(account.ToStorageAccount());

                try
                {
                    foreach (var table in storage.ListTables())
                    {
                        storage.DeleteTable(table);

                        var child = node.Children.FirstOrDefault(x => x is TalraRo.AzureXplorer.Hierarchy.StorageTableNode && table.Equals(x.Caption, StringComparison.CurrentCultureIgnoreCase));

                        if (child != null)
                        {
                            node.RemoveChild(child);
                        }
                    }

                    node.InvalidateItem();
                }
                catch (Exception ex)
                {
                    // Shows the failure and returns normally, so OnExecute does not see the
                    // exception.
                    VsMessageBox.Show(ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            /// <summary>
            /// Same flow for queues; each queue is deleted by name and matched against
            /// StorageQueueNode captions.
            /// </summary>
            private static void DeleteAllQueues(TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode node)
            {
                var account = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection;
                var storage = new TalraRo.AzureXplorer.Services.QueueService.QueueStorage(account.ToStorageAccount());

                try
                {
                    foreach (var queue in storage.ListQueues())
                    {
                        storage.DeleteQueue(queue.Name);

                        var child = node.Children.FirstOrDefault(x => x is TalraRo.AzureXplorer.Hierarchy.StorageQueueNode && queue.Name.Equals(x.Caption, StringComparison.CurrentCultureIgnoreCase));

                        if (child != null)
                        {
                            node.RemoveChild(child);
                        }
                    }

                    node.InvalidateItem();
                }
                catch (Exception ex)
                {
                    VsMessageBox.Show(ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            /// <summary>
            /// Button2 makes No the default answer, so pressing Enter cancels. ClearTableData
            /// instead defaults to Yes.
            /// </summary>
            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                if (VsMessageBox.Show(Resources.SureToDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                var node = this.SelectedNode;

                // The wait cursor is set just before the synchronous deletes, which run inside
                // this call.
                VsUIShell.SetWaitCursor();

                if (node is TalraRo.AzureXplorer.Hierarchy.StorageContainersNode)
                {
                    DeleteAllContainers((TalraRo.AzureXplorer.Hierarchy.StorageContainersNode)node);
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.StorageTablesNode)
                {
                    DeleteAllTables((TalraRo.AzureXplorer.Hierarchy.StorageTablesNode)node);
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode)
                {
                    DeleteAllQueues((TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode)node);
                }
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Bound to the shell's standard Delete command id in the VSStd97 command set rather than
        /// to this group's GUID, so it answers the shell's own Delete command. Status and execution
        /// both go to DeleteCommandHelper with the selected node.
        /// </summary>
        [CommandId("5efc7975-14bc-11cf-9b2b-00aa00573819", (uint)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Delete)]
        public class Delete : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                DeleteCommandHelper.QueryStatus(this.SelectedNode, command);
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                DeleteCommandHelper.Execute(this.SelectedNode);
            }
        }
        #endregion

        #region ManageCertificates
        /// <summary>
        /// Opens the certificate manager for the selected hosted service. Visible and Enabled
        /// follow whether the selection is a HostedServiceNode.
        /// </summary>
        [CommandId(4371)]
        public class ManageCertificates : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Enabled = command.Visible = node is TalraRo.AzureXplorer.Hierarchy.HostedServiceNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                // The cast relies on the status check; the controller gets the node's
                // HostedService object and shows its own dialog.
                var controller = new TalraRo.AzureXplorer.UI.ManageCertificatesController(((TalraRo.AzureXplorer.Hierarchy.HostedServiceNode)node).HostedService);
                controller.ShowDialog();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Opens a type-specific properties dialog or form for the selected node. Every other
        /// enabled node type, and storage nodes on development storage, fall back to the shell's
        /// Properties window.
        /// </summary>
        [CommandId(4355)]
        public class Properties : BaseCommandHandler
        {
            /// <summary>
            /// Modal dialog bound to the node's AffinityGroup object.
            /// </summary>
            private static void ShowAffinityGroupProperties(TalraRo.AzureXplorer.Hierarchy.AffinityGroupNode node)
            {
                var form = new TalraRo.AzureXplorer.UI.AffinityGroupPropertiesForm(node.AffinityGroup);
                form.ShowDialog();
            }

            /// <summary>
            /// Modal dialog bound to the node's StorageAccount object.
            /// </summary>
            private static void ShowSubscriptionStorageAccountProperties(TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode node)
            {
                var form = new TalraRo.AzureXplorer.UI.SubscriptionStorageAccountPropertiesForm(node.StorageAccount);
                form.ShowDialog();
            }

            /// <summary>
            /// Wraps the single container in a one-element object array for
            /// BlobPropertiesController and shows it with Show, so the call returns without
            /// waiting.
            /// </summary>
            private static void ShowContainerProperties(TalraRo.AzureXplorer.Hierarchy.StorageContainerNode node)
            {
                var controller = new TalraRo.AzureXplorer.UI.BlobPropertiesController(new object[] { node.Container });
                controller.Show();
            }

            /// <summary>
            /// Returns false on development storage without showing anything, so OnExecute falls
            /// through to the Properties window. Otherwise it shows the metrics form for the blob
            /// service modally, disposes it, and returns true.
            /// </summary>
            private static bool ShowBlobServiceProperties(TalraRo.AzureXplorer.Hierarchy.StorageContainersNode node)
            {
                var account = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection.ToStorageAccount();
                if (!account.IsDevStorage)
                {
                    using (var form = new TalraRo.AzureXplorer.UI.MetricsForm(account, "blob"))
                    {
                        TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(form);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Table-service version of the same rule: metrics form for the table service, or false
            /// on development storage.
            /// </summary>
            private static bool ShowTableServiceProperties(TalraRo.AzureXplorer.Hierarchy.StorageTablesNode node)
            {
                var account = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection.ToStorageAccount();
                if (!account.IsDevStorage)
                {
                    using (var form = new TalraRo.AzureXplorer.UI.MetricsForm(account, "table"))
                    {
                        TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(form);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Queue-service version of the same rule: metrics form for the queue service, or false
            /// on development storage.
            /// </summary>
            private static bool ShowQueueServiceProperties(TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode node)
            {
                var account = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection.ToStorageAccount();
                if (!account.IsDevStorage)
                {
                    using (var form = new TalraRo.AzureXplorer.UI.MetricsForm(account, "queue"))
                    {
                        TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(form);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Shows the queue's properties form modelessly, only outside development storage;
            /// returns false there so the caller can fall back.
            /// </summary>
            private static bool ShowQueueProperties(TalraRo.AzureXplorer.Hierarchy.StorageQueueNode node)
            {
                var account = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection.ToStorageAccount();
                if (!account.IsDevStorage)
                {
                    var controller = new TalraRo.AzureXplorer.UI.QueuePropertiesForm(node.Queue);
                    controller.Show();

                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Passes the storage account and the table caption to the form, which is shown
            /// modelessly outside development storage.
            /// </summary>
            private static bool ShowTableProperties(TalraRo.AzureXplorer.Hierarchy.StorageTableNode node)
            {
                var account = ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)node.ManagerNode).Connection.ToStorageAccount();

                if (!account.IsDevStorage)
                {
                    var controller = new TalraRo.AzureXplorer.UI.TablePropertiesForm(account, node.Caption);
                    controller.Show();

                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Enabled for fifteen node types, with Visible left unchanged. The storage account,
            /// subscription, hosted service and Service Bus node types have no branch of their own
            /// in OnExecute and always open the Properties window.
            /// </summary>
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.StorageAccountNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.SubscriptionNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.StorageContainerNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.StorageTableNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.StorageQueueNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.AffinityGroupNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.HostedServiceNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueueNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceRuleNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.StorageContainersNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.StorageTablesNode ||
                                  node is TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode;
            }

            /// <summary>
            /// The if/else chain calls the Show* methods inside its conditions. When one returns
            /// false on development storage, the chain goes on testing later branches, none of
            /// which match the same node, and ends in ShowPropertiesWindow. A StorageTableNode on
            /// development storage, for example, opens the Properties window.
            /// </summary>
            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                VsUIShell.SetWaitCursor();

                var node = this.SelectedNode;

                // The first three branches always show their form, so a match here never reaches
                // the fallback.
                if (node is TalraRo.AzureXplorer.Hierarchy.AffinityGroupNode)
                {
                    ShowAffinityGroupProperties((TalraRo.AzureXplorer.Hierarchy.AffinityGroupNode)node);
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode)
                {
                    ShowSubscriptionStorageAccountProperties((TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode)node);
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.StorageContainerNode)
                {
                    ShowContainerProperties((TalraRo.AzureXplorer.Hierarchy.StorageContainerNode)node);
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.StorageContainersNode && ShowBlobServiceProperties((TalraRo.AzureXplorer.Hierarchy.StorageContainersNode)node))
                {
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.StorageTablesNode && ShowTableServiceProperties((TalraRo.AzureXplorer.Hierarchy.StorageTablesNode)node))
                {
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.StorageTableNode && ShowTableProperties((TalraRo.AzureXplorer.Hierarchy.StorageTableNode)node))
                {
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode && ShowQueueServiceProperties((TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode)node))
                {
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.StorageQueueNode && ShowQueueProperties((TalraRo.AzureXplorer.Hierarchy.StorageQueueNode)node))
                {
                }
                else
                {
                    // Reached for node types with no dedicated branch and for storage nodes on
                    // development storage.
                    VsUIShell.ShowPropertiesWindow();
                }
            }
        }

        /// <summary>
        /// Inherits Properties unchanged under a second command id, so both commands share one
        /// behaviour.
        /// </summary>
        [CommandId(8192)]
        public class ToolbarProperties : Properties
        {
        }
        #endregion

        #region AddAffinityGroup
        /// <summary>
        /// Creates an affinity group for the subscription of the selected AffinityGroupsNode. After
        /// OK it adds the new group as a child, but only when the list has already been loaded.
        /// </summary>
        [CommandId(4362)]
        public class AddAffinityGroup : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.AffinityGroupsNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                // Guards only against no selection. A non-null node is then assumed to be the
                // AffinityGroupsNode that OnQueryStatus allows, since its manager is cast below.
                if (node == null)
                {
                    return;
                }

                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;

                VsUIShell.SetWaitCursor();
                using (var dialog = new TalraRo.AzureXplorer.UI.AddAffinityGroupForm(subscription))
                {
                    // Any result other than OK, including closing the dialog, leaves the tree
                    // unchanged.
                    if (TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(dialog) != DialogResult.OK)
                    {
                        return;
                    }

                    VsUIShell.SetWaitCursor();
                    // The created group is read from the dialog's controller model before the
                    // using block disposes the dialog.
                    var newAffinityGroup = dialog.Controller.Model.AffinityGroup;
                    // A null result is ignored. While the NotLoadedNode placeholder is still
                    // first, the new group is not added, so an unloaded list keeps only its
                    // placeholder.
                    if (newAffinityGroup != null && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode))
                    {
                        node.AddChild(new TalraRo.AzureXplorer.Hierarchy.AffinityGroupNode(node.ManagerNode, newAffinityGroup));
                    }
                }
            }
        }
        #endregion

        #region AddTrafficProfile
        /// <summary>
        /// Same flow as AddAffinityGroup for traffic profiles: AddTrafficProfileForm for the
        /// subscription, then a TrafficProfileNode if the list is loaded.
        /// </summary>
        [CommandId(4390)]
        public class AddTrafficProfile : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.TrafficProfilesNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null)
                {
                    return;
                }

                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;

                VsUIShell.SetWaitCursor();
                using (var dialog = new TalraRo.AzureXplorer.UI.AddTrafficProfileForm(subscription))
                {
                    if (TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(dialog) != DialogResult.OK)
                    {
                        return;
                    }

                    VsUIShell.SetWaitCursor();
                    var newTrafficProfile = dialog.Controller.Model.TrafficProfile;
                    // Adds the node only when the form produced a profile and the list no longer
                    // shows its placeholder.
                    if (newTrafficProfile != null && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode))
                    {
                        node.AddChild(new TalraRo.AzureXplorer.Hierarchy.TrafficProfileNode(node.ManagerNode, newTrafficProfile));
                    }
                }
            }
        }
        #endregion

        #region AddStorageAccount
        /// <summary>
        /// Same flow for storage accounts of a subscription: AddSubscriptionStorageAccountForm,
        /// then a SubscriptionStorageAccountNode when the list is loaded.
        /// </summary>
        [CommandId(4380)]
        public class AddStorageAccount : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountsNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null)
                {
                    return;
                }

                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;

                VsUIShell.SetWaitCursor();
                using (var dialog = new TalraRo.AzureXplorer.UI.AddSubscriptionStorageAccountForm(subscription))
                {
                    if (TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(dialog) != DialogResult.OK)
                    {
                        return;
                    }

                    VsUIShell.SetWaitCursor();
                    var newStorageAccount = dialog.Controller.Model.StorageAccount;
                    // Skipped when no account was produced or the placeholder is still first.
                    if (newStorageAccount != null && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode))
                    {
                        node.AddChild(new TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode(node.ManagerNode, newStorageAccount));
                    }
                }
            }
        }
        #endregion

        #region AddHostedService
        /// <summary>
        /// Same flow for hosted services: AddHostedServiceForm, then a HostedServiceNode when the
        /// list is loaded.
        /// </summary>
        [CommandId(4373)]
        public class AddHostedService : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.HostedServicesNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null)
                {
                    return;
                }

                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;

                VsUIShell.SetWaitCursor();
                using (var dialog = new TalraRo.AzureXplorer.UI.AddHostedServiceForm(subscription))
                {
                    if (TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(dialog) != DialogResult.OK)
                    {
                        return;
                    }

                    VsUIShell.SetWaitCursor();
                    var newHostedService = dialog.Controller.Model.HostedService;
                    // Added only for a non-null result on a loaded list.
                    if (newHostedService != null && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode))
                    {
                        node.AddChild(new TalraRo.AzureXplorer.Hierarchy.HostedServiceNode(node.ManagerNode, newHostedService));
                    }
                }
            }
        }
        #endregion

        #region AddSqlServer
        /// <summary>
        /// Same flow for SQL servers: AddSqlServerForm, then a SqlServerNode built from the model's
        /// Server when the list is loaded.
        /// </summary>
        [CommandId(4375)]
        public class AddSqlServer : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.SqlServersNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null)
                {
                    return;
                }

                var subscription = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)node.ManagerNode).Subscription;

                VsUIShell.SetWaitCursor();
                using (var dialog = new TalraRo.AzureXplorer.UI.AddSqlServerForm(subscription))
                {
                    if (TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(dialog) != DialogResult.OK)
                    {
                        return;
                    }

                    VsUIShell.SetWaitCursor();
                    var newSqlServer = dialog.Controller.Model.Server;
                    // Added only for a non-null server on a loaded list.
                    if (newSqlServer != null && !(node.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode))
                    {
                        node.AddChild(new TalraRo.AzureXplorer.Hierarchy.SqlServerNode(node.ManagerNode, newSqlServer));
                    }
                }
            }
        }
        #endregion

        #region AddServiceNamespace
        /// <summary>
        /// Adds a Service Bus namespace under the ServiceBusNode. The properties form is opened
        /// with null, where ModifyServiceNamespace passes a copy of an existing namespace. After OK
        /// the namespace becomes the connection of a new ServiceNamespaceHierarchyManager nested
        /// under a new ServiceNamespaceNode.
        /// </summary>
        [CommandId(4384)]
        public class AddServiceNamespace : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.ServiceBusNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null)
                {
                    return;
                }

                using (var dialog = new TalraRo.AzureXplorer.UI.ServiceNamespacePropertiesForm(null))
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        var ns = dialog.Controller.Model.ServiceNamespace;
                        // The node belongs to the outer hierarchy through node.ManagerNode; the
                        // manager created next holds everything below it.
                        var nsNode = new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceNode(node.ManagerNode);
                        var nsManager = new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager(ns);

                        // The order nest, SetSite with the tool window frame's service provider,
                        // AddChild, then persist is the same for subscriptions and storage
                        // accounts below.
                        nsNode.NestHierarchy(nsManager);
                        nsManager.SetSite(((VSXtra.Windows.UIHierarchyToolWindow<AzureXplorerPackage>)nsManager.UIHierarchyToolWindow).Frame.OleServiceProvider);

                        node.AddChild(nsNode);
                        // Runs after AddChild, so the new namespace node is already under the node
                        // passed to PersistServiceNamespaces.
                        TalraRo.AzureXplorer.Helpers.PersistenceHelper.PersistServiceNamespaces(node);
                    }
                }
            }
        }
        #endregion

        #region AddSubscription
        /// <summary>
        /// Adds a subscription entered in SubscriptionPropertiesController as a nested hierarchy
        /// under SubscriptionServicesNode. The class also holds the protected helpers that
        /// ImportSubscriptions and AddToStorageServices inherit for copying a subscription's
        /// storage accounts into the storage services list.
        /// </summary>
        [CommandId(4368)]
        public class AddSubscription : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.SubscriptionServicesNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null)
                {
                    return;
                }

                var controller = new TalraRo.AzureXplorer.UI.SubscriptionPropertiesController();
                // Only an OK result creates nodes; the controller's model supplies the
                // subscription.
                if (controller.ShowDialog() == DialogResult.OK)
                {
                    var subscription = controller.Model.Subscription;
                    var subscriptionNode = new TalraRo.AzureXplorer.Hierarchy.SubscriptionNode(node.ManagerNode);
                    var subscriptionManager = new TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager(subscription);

                    subscriptionNode.NestHierarchy(subscriptionManager);
                    subscriptionManager.SetSite(((VSXtra.Windows.UIHierarchyToolWindow<AzureXplorerPackage>)subscriptionManager.UIHierarchyToolWindow).Frame.OleServiceProvider);

                    node.AddChild(subscriptionNode);
                    // Persisted after AddChild, with the SubscriptionServicesNode that now holds
                    // the new subscription node.
                    TalraRo.AzureXplorer.Helpers.PersistenceHelper.PersistSubscriptions(node);
                }
            }

            /// <summary>
            /// Adds one storage account node under the StorageServicesNode unless an account node
            /// with the same name already exists there. Only nodes whose nested hierarchy is a
            /// StorageAccountHierarchyManager are compared, with invariant-culture case-insensitive
            /// names, so an incoming mystore is skipped when MyStore exists. It does not persist;
            /// callers call PersistAccounts once afterwards.
            /// </summary>
            protected void AutoAddStorageAccount(TalraRo.AzureXplorer.Hierarchy.StorageServicesNode node, string accountName, string accountKey)
            {
                if (node.Children.OfType<TalraRo.AzureXplorer.Hierarchy.StorageAccountNode>().Any(x => x.NestedHierarchy is TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager && ((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)x.NestedHierarchy).Connection.AccountName.Equals(accountName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return;
                }

                // The new connection carries only the account name and key; every other property
                // keeps its default.
                var properties = new TalraRo.AzureXplorer.StorageAccountProperties { AccountName = accountName, AccountKey = accountKey };
                var account = new TalraRo.AzureXplorer.Hierarchy.StorageAccountNode(node.ManagerNode);
                var manager = new TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager(properties);

                // The same nest, SetSite, AddChild order as AddAccount.
                account.NestHierarchy(manager);
                manager.SetSite(((VSXtra.Windows.UIHierarchyToolWindow<AzureXplorerPackage>)manager.UIHierarchyToolWindow).Frame.OleServiceProvider);

                node.AddChild(account);
            }

            /// <summary>
            /// Fetches every storage account of the subscription and its keys in the background,
            /// one GetKeys call per account. It then adds them to the first StorageServicesNode
            /// under root and persists once.
            /// </summary>
            protected void AutoAddStorageAccounts(HierarchyNode root, TalraRo.AzureXplorer.Common.ISubscriptionProperties subscription)
            {
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                    {
                        var service = new TalraRo.AzureXplorer.Services.ManagementService.SubscriptionStorageAccountService(subscription);

                        // Pairs of account name and key, collected so that only plain strings
                        // cross back to the completion handler.
                        var storageAccounts = new List<Tuple<string, string>>();
                        foreach (var account in service.List())
                        {
                            var keys = account.GetKeys();
                            // Only the Key part of the pair that GetKeys returns is kept and
                            // paired with the account name.
                            storageAccounts.Add(new Tuple<string, string>(account.Name, keys.Key));
                        }

                        e.Result = storageAccounts;
                    };

                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        // Only Error is tested. Without an exception DoWork always stores a list,
                        // which may be empty, so the cast below sees a valid object.
                        if (e.Error == null)
                        {
                            var list = (List<Tuple<string, string>>)e.Result;

                            // If root has no StorageServicesNode, the fetched accounts are dropped
                            // without a message.
                            var storageServicesNode = root.Children.OfType<TalraRo.AzureXplorer.Hierarchy.StorageServicesNode>().FirstOrDefault();
                            if (storageServicesNode != null)
                            {
                                VsUIShell.SetWaitCursor();

                                foreach (var item in list)
                                {
                                    // AutoAddStorageAccount skips names already present, so a
                                    // second run adds nothing new.
                                    this.AutoAddStorageAccount(storageServicesNode, item.Item1, item.Item2);
                                }

                                // Persisted once after the loop, and also when every account was
                                // already present.
                                TalraRo.AzureXplorer.Helpers.PersistenceHelper.PersistAccounts(storageServicesNode);
                            }
                        }
                    };

                worker.RunWorkerAsync();
            }
        }
        #endregion

        #region ImportSubscriptions
        /// <summary>
        /// Reads a .publishsettings file chosen by the user and adds every subscription in it that
        /// is not already in the tree. It derives from AddSubscription and replaces both overrides.
        /// </summary>
        [CommandId(4381)]
        public class ImportSubscriptions : AzureXplorerCommandGroup.AddSubscription
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.SubscriptionServicesNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null)
                {
                    return;
                }

                // Single selection, filtered to the extension. CheckFileExists makes the dialog
                // refuse the name of a file that does not exist.
                var openFileDialog = new OpenFileDialog { Multiselect = false, DefaultExt = ".publishsettings", Filter = "*.publishsettings|*.publishsettings", CheckFileExists = true };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string path = openFileDialog.FileName;
                    try
                    {
                        // Parsing errors and errors while adding both reach the catch below.
                        // Subscriptions added before a failure stay in the tree and are already
                        // persisted.
                        var subscriptions = TalraRo.AzureXplorer.Helpers.PublishSettingsHelper.ParsePublishSettings(path);

                        foreach (var subscription in subscriptions)
                        {
                            // Make sure this subscription is not already added
                            bool found = false;
                            foreach (var child in node.Children.OfType<TalraRo.AzureXplorer.Hierarchy.SubscriptionNode>())
                            {
                                var manager = child.NestedHierarchy as TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager;
                                // Matches by SubscriptionId, ordinal and ignoring case. Children
                                // without a subscription manager or subscription are skipped. Each
                                // added node joins node.Children before the next is checked, so an
                                // ID listed twice in the file is added once.
                                if (manager != null && manager.Subscription != null && string.Equals(manager.Subscription.SubscriptionId, subscription.SubscriptionId, StringComparison.OrdinalIgnoreCase))
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                var subscriptionNode = new TalraRo.AzureXplorer.Hierarchy.SubscriptionNode(node.ManagerNode);
                                var subscriptionManager = new TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager(subscription);

                                subscriptionNode.NestHierarchy(subscriptionManager);
                                subscriptionManager.SetSite(((VSXtra.Windows.UIHierarchyToolWindow<AzureXplorerPackage>)subscriptionManager.UIHierarchyToolWindow).Frame.OleServiceProvider);

                                node.AddChild(subscriptionNode);
                                // Persisted inside the loop, once after each added subscription.
                                TalraRo.AzureXplorer.Helpers.PersistenceHelper.PersistSubscriptions(node);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        VsMessageBox.Show(exception.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        #endregion

        #region AddToStorageServices
        /// <summary>
        /// Copies storage accounts from a subscription into the tree's storage services list,
        /// either all accounts of a SubscriptionStorageAccountsNode or the one selected account. It
        /// derives from AddSubscription for its helper methods.
        /// </summary>
        [CommandId(4391)]
        public class AddToStorageServices : AzureXplorerCommandGroup.AddSubscription
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountsNode || node is TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null)
                {
                    return;
                }

                // Goes from the node's manager to its parent hierarchy and takes that hierarchy's
                // root, where the StorageServicesNode is looked up.
                var root = node.ManagerNode.ParentHierarchy.HierarchyRoot;
                if (root == null)
                {
                    return;
                }

                if (node is TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountsNode)
                {
                    // For the list node every account is fetched and added, through
                    // AutoAddStorageAccounts.
                    this.AutoAddStorageAccounts(root, ((TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager)((TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountsNode)node).ManagerNode).Subscription);
                }
                else if (node is TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode)
                {
                    // For a single account, the first StorageServicesNode under root receives it;
                    // with none, nothing happens.
                    var storageServicesNode = root.Children.OfType<TalraRo.AzureXplorer.Hierarchy.StorageServicesNode>().FirstOrDefault();
                    if (storageServicesNode != null)
                    {
                        VsUIShell.SetWaitCursor();

                        // The account object is captured before the worker starts, and the keys
                        // are fetched from it in the background.
                        var account = ((TalraRo.AzureXplorer.Hierarchy.SubscriptionStorageAccountNode)node).StorageAccount;

                        var worker = new BackgroundWorker();
                        worker.DoWork += (sender, e) =>
                            { e.Result = account.GetKeys(); };

                        worker.RunWorkerCompleted += (sender, e) =>
                            {
                                if (e.Error == null && e.Result != null)
                                {
                                    // Result is unboxed as KeyValuePair of two strings, the type
                                    // GetKeys returns.
                                    var keys = (KeyValuePair<string, string>)e.Result;
                                    // An empty or null Key means nothing is added and nothing is
                                    // persisted.
                                    if (!string.IsNullOrEmpty(keys.Key))
                                    {
                                        VsUIShell.SetWaitCursor();

                                        this.AutoAddStorageAccount(storageServicesNode, account.Name, keys.Key);
                                        TalraRo.AzureXplorer.Helpers.PersistenceHelper.PersistAccounts(storageServicesNode);
                                    }
                                }
                            };

                        worker.RunWorkerAsync();
                    }
                }
            }
        }
        #endregion

        #region AddAccount
        /// <summary>
        /// Adds a storage account entered in StorageAccountPropertiesController under the
        /// StorageServicesNode. IsDevStorage is handed to the controller. This class leaves it
        /// false and AddDevStorageAccount sets it true, so the two commands share one OnExecute.
        /// </summary>
        [CommandId(4356)]
        public class AddAccount : BaseCommandHandler
        {
            /// <summary>
            /// Read each time OnExecute runs, when the controller is constructed.
            /// </summary>
            public bool IsDevStorage { get; set; }

            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.StorageServicesNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null)
                {
                    return;
                }

                var controller = new TalraRo.AzureXplorer.UI.StorageAccountPropertiesController(this.IsDevStorage);
                if (controller.ShowDialog() == DialogResult.OK)
                {
                    var properties = controller.Model.Connection;
                    var account = new TalraRo.AzureXplorer.Hierarchy.StorageAccountNode(node.ManagerNode);
                    var manager = new TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager(properties);

                    account.NestHierarchy(manager);
                    manager.SetSite(((VSXtra.Windows.UIHierarchyToolWindow<AzureXplorerPackage>)manager.UIHierarchyToolWindow).Frame.OleServiceProvider);

                    node.AddChild(account);
                    // Persisted with the StorageServicesNode that received the new child.
                    TalraRo.AzureXplorer.Helpers.PersistenceHelper.PersistAccounts(node);
                }
            }
        }
        #endregion

        #region AddDevStorageAccount
        /// <summary>
        /// Same as AddAccount under its own command id, with IsDevStorage set in the constructor so
        /// the controller opens in development-storage mode.
        /// </summary>
        [CommandId(4361)]
        public class AddDevStorageAccount : AzureXplorerCommandGroup.AddAccount
        {
            public AddDevStorageAccount()
            {
                this.IsDevStorage = true;
            }
        }
        #endregion

        #region ResetAdministratorPassword
        /// <summary>
        /// Opens ChangeSqlServerPasswordForm modally for the selected server. OnExecute repeats the
        /// status type check, so it does nothing on any other node.
        /// </summary>
        [CommandId(4376)]
        public class ResetAdministratorPassword : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.SqlServerNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null || !(node is TalraRo.AzureXplorer.Hierarchy.SqlServerNode))
                {
                    return;
                }

                VsUIShell.SetWaitCursor();

                var server = ((TalraRo.AzureXplorer.Hierarchy.SqlServerNode)node).Server;
                // The using block disposes the form after the modal dialog returns; its result is
                // not checked.
                using (var form = new TalraRo.AzureXplorer.UI.ChangeSqlServerPasswordForm(server))
                {
                    TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(form);
                }
            }
        }
        #endregion

        #region FirewallRules
        /// <summary>
        /// Opens SqlServerFirewallRulesForm modally for the selected server, with the same guard
        /// and dispose pattern as ResetAdministratorPassword.
        /// </summary>
        [CommandId(4377)]
        public class FirewallRules : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.SqlServerNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null || !(node is TalraRo.AzureXplorer.Hierarchy.SqlServerNode))
                {
                    return;
                }

                VsUIShell.SetWaitCursor();

                var server = ((TalraRo.AzureXplorer.Hierarchy.SqlServerNode)node).Server;
                using (var form = new TalraRo.AzureXplorer.UI.SqlServerFirewallRulesForm(server))
                {
                    TalraRo.AzureXplorer.Helpers.DialogHelper.ShowDialog(form);
                }
            }
        }
        #endregion

        #region LogViewerProduction
        /// <summary>
        /// Opens a log viewer tool window for the selected hosted service's production deployment
        /// slot.
        /// </summary>
        [CommandId(4378)]
        public class LogViewerProduction : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.HostedServiceNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null || !(node is TalraRo.AzureXplorer.Hierarchy.HostedServiceNode))
                {
                    return;
                }

                VsUIShell.SetWaitCursor();

                // An as-cast whose result is used without a null check, so a HostedServiceNode is
                // expected under a SubscriptionHierarchyManager.
                var subscriptionManager = node.ManagerNode as TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager;
                var hostedService = ((TalraRo.AzureXplorer.Hierarchy.HostedServiceNode)node).HostedService;
                // FindToolWindow is called with the next instance number from
                // GlobalInstanceCounter.GetNextInstance and with create set to true, so each run
                // asks for a window at a new instance id rather than the previous one.
                LogViewerToolWindow toolWindow = VSXtra.Package.PackageBase.GetPackageInstance<AzureXplorerPackage>().FindToolWindow<LogViewerToolWindow>(TalraRo.AzureXplorer.Helpers.GlobalInstanceCounter.GetNextInstance(), true);

                // Init runs before the frame is shown, so the window has its subscription, service
                // and slot when it appears.
                toolWindow.Init(subscriptionManager.Subscription, hostedService, TalraRo.AzureXplorer.Services.ManagementService.DeploymentSlot.Production);

                // Show the window
                toolWindow.Frame.Show();
            }
        }
        #endregion

        #region LogViewerStaging
        /// <summary>
        /// Identical to LogViewerProduction except that Init is given the staging slot.
        /// </summary>
        [CommandId(4379)]
        public class LogViewerStaging : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.HostedServiceNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null || !(node is TalraRo.AzureXplorer.Hierarchy.HostedServiceNode))
                {
                    return;
                }

                VsUIShell.SetWaitCursor();

                var subscriptionManager = node.ManagerNode as TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager;
                var hostedService = ((TalraRo.AzureXplorer.Hierarchy.HostedServiceNode)node).HostedService;
                LogViewerToolWindow toolWindow = VSXtra.Package.PackageBase.GetPackageInstance<AzureXplorerPackage>().FindToolWindow<LogViewerToolWindow>(TalraRo.AzureXplorer.Helpers.GlobalInstanceCounter.GetNextInstance(), true);

                // DeploymentSlot.Staging is the only difference from the production command.
                toolWindow.Init(subscriptionManager.Subscription, hostedService, TalraRo.AzureXplorer.Services.ManagementService.DeploymentSlot.Staging);

                // Show the window
                toolWindow.Frame.Show();
            }
        }
        #endregion

        #region ModifyServiceNamespace
        /// <summary>
        /// Edits the selected namespace's settings in ServiceNamespacePropertiesForm using a clone,
        /// so Cancel leaves the live connection untouched. After OK it updates the caption and the
        /// connection, resets every loaded child list, and persists the namespaces from the parent
        /// node.
        /// </summary>
        [CommandId(4385)]
        public class ModifyServiceNamespace : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null || !(node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceNode))
                {
                    return;
                }

                // The namespace settings live on the nested hierarchy's manager, not on the node
                // itself.
                var nsManager = node.NestedHierarchy as TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager;
                // Clone gives the form a separate copy to edit; the cast restores the interface
                // type the form takes.
                var ns = (TalraRo.AzureXplorer.IServiceNamespaceProperties)nsManager.Connection.Clone();

                using (var dialog = new TalraRo.AzureXplorer.UI.ServiceNamespacePropertiesForm(ns))
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        var newNs = dialog.Controller.Model.ServiceNamespace;
                        // UseInnerHierarchyCaptionAttribute on the node's class decides where the
                        // caption is stored: on the nested hierarchy's root when present, on the
                        // node itself otherwise.
                        var attrs = node.GetType().GetCustomAttributes(typeof(UseInnerHierarchyCaptionAttribute), false);
                        if (attrs.FirstOrDefault() != null)
                        {
                            node.NestedHierarchy.HierarchyRoot.Caption = newNs.Name;
                        }
                        else
                        {
                            node.Caption = newNs.Name;
                        }

                        // Raises a change for the standard caption property, so the renamed node
                        // is repainted with its new text.
                        node.NotifyPropertyChanged(Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_Caption);

                        // The new connection is swapped in before the children are reset, so
                        // anything loaded later uses it.
                        nsManager.Connection = newNs;

                        foreach (var child in nsManager.HierarchyRoot.Children)
                        {
                            // A child counts as loaded when IsLoaded is set or its first child is
                            // not the placeholder. Unloaded children already hold only the
                            // placeholder and are skipped.
                            if (child.IsLoaded || !(child.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode))
                            {
                                // Children are removed from the front until none remain.
                                while (child.Children.Any())
                                {
                                    child.RemoveChild(child.FirstChild);
                                }

                                child.AddChild(new TalraRo.AzureXplorer.Hierarchy.NotLoadedNode(child.ManagerNode));
                                // With a single NotLoadedNode and IsLoaded cleared, the child is
                                // back in its never-expanded state and nothing fetched with the
                                // previous connection remains. It is then collapsed in the tool
                                // window and invalidated.
                                child.IsLoaded = false;

                                ((VSXtra.Windows.UIHierarchyToolWindow<AzureXplorerPackage>)nsManager.UIHierarchyToolWindow).CollapseNode(child);

                                child.InvalidateItem();
                            }
                        }

                        // Persisted from node.ParentNode, the list that holds all the namespace
                        // nodes.
                        TalraRo.AzureXplorer.Helpers.PersistenceHelper.PersistServiceNamespaces(node.ParentNode);
                    }
                }
            }
        }
        #endregion

        #region ModifySubscription
        /// <summary>
        /// Same edit-clone, rename, swap and reset flow as ModifyServiceNamespace, applied to a
        /// subscription and its SubscriptionHierarchyManager.
        /// </summary>
        [CommandId(4369)]
        public class ModifySubscription : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.SubscriptionNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null || !(node is TalraRo.AzureXplorer.Hierarchy.SubscriptionNode))
                {
                    return;
                }

                var subscriptionManager = node.NestedHierarchy as TalraRo.AzureXplorer.Hierarchy.SubscriptionHierarchyManager;
                // The clone is what the controller edits; on Cancel it is dropped and the manager
                // keeps its current subscription.
                var properties = (TalraRo.AzureXplorer.Common.ISubscriptionProperties)subscriptionManager.Subscription.Clone();
                var controller = new TalraRo.AzureXplorer.UI.SubscriptionPropertiesController(properties);
                if (controller.ShowDialog() == DialogResult.OK)
                {
                    properties = controller.Model.Subscription;
                    var attrs = node.GetType().GetCustomAttributes(typeof(UseInnerHierarchyCaptionAttribute), false);
                    if (attrs.FirstOrDefault() != null)
                    {
                        // The caption is the display name, or the subscription ID when the display
                        // name is null or empty. A blank display name with ID 1234 gives caption
                        // 1234.
                        node.NestedHierarchy.HierarchyRoot.Caption = string.IsNullOrEmpty(properties.DisplayName) ? properties.SubscriptionId : properties.DisplayName;
                    }
                    else
                    {
                        node.Caption = string.IsNullOrEmpty(properties.DisplayName) ? properties.SubscriptionId : properties.DisplayName;
                    }

                    node.NotifyPropertyChanged(Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_Caption);

                    // Replaced before the reset loop, so every reloaded list uses the edited
                    // subscription.
                    subscriptionManager.Subscription = properties;

                    foreach (var child in subscriptionManager.HierarchyRoot.Children)
                    {
                        // Resets only lists that were loaded, for the same reason as in
                        // ModifyServiceNamespace.
                        if (child.IsLoaded || !(child.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode))
                        {
                            while (child.Children.Any())
                            {
                                child.RemoveChild(child.FirstChild);
                            }

                            child.AddChild(new TalraRo.AzureXplorer.Hierarchy.NotLoadedNode(child.ManagerNode));
                            child.IsLoaded = false;

                            ((VSXtra.Windows.UIHierarchyToolWindow<AzureXplorerPackage>)subscriptionManager.UIHierarchyToolWindow).CollapseNode(child);

                            child.InvalidateItem();
                        }
                    }

                    // Persisted from the parent list that holds every subscription node.
                    TalraRo.AzureXplorer.Helpers.PersistenceHelper.PersistSubscriptions(node.ParentNode);
                }
            }
        }
        #endregion

        #region ModifyAccount
        /// <summary>
        /// Same edit-clone, rename, swap and reset flow for a storage account. The controller's
        /// development-storage flag follows whether the existing connection is
        /// DevStorageAccountProperties, so the account keeps its kind.
        /// </summary>
        [CommandId(4357)]
        public class ModifyAccount : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.StorageAccountNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                if (node == null || !(node is TalraRo.AzureXplorer.Hierarchy.StorageAccountNode))
                {
                    return;
                }

                var accountManager = node.NestedHierarchy as TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager;
                var properties = (TalraRo.AzureXplorer.IStorageAccountProperties)accountManager.Connection.Clone();
                var controller = new TalraRo.AzureXplorer.UI.StorageAccountPropertiesController(properties, properties is TalraRo.AzureXplorer.DevStorageAccountProperties);
                if (controller.ShowDialog() == DialogResult.OK)
                {
                    properties = controller.Model.Connection;
                    var attrs = node.GetType().GetCustomAttributes(typeof(UseInnerHierarchyCaptionAttribute), false);
                    if (attrs.FirstOrDefault() != null)
                    {
                        // The caption becomes the account name, on the inner root or on the node
                        // depending on the attribute test above.
                        node.NestedHierarchy.HierarchyRoot.Caption = properties.AccountName;
                    }
                    else
                    {
                        node.Caption = properties.AccountName;
                    }

                    node.NotifyPropertyChanged(Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_Caption);

                    // The edited connection replaces the old one before the container, table and
                    // queue lists are reset.
                    accountManager.Connection = properties;

                    foreach (var child in accountManager.HierarchyRoot.Children)
                    {
                        if (child.IsLoaded || !(child.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode))
                        {
                            while (child.Children.Any())
                            {
                                child.RemoveChild(child.FirstChild);
                            }

                            child.AddChild(new TalraRo.AzureXplorer.Hierarchy.NotLoadedNode(child.ManagerNode));
                            child.IsLoaded = false;

                            ((VSXtra.Windows.UIHierarchyToolWindow<AzureXplorerPackage>)accountManager.UIHierarchyToolWindow).CollapseNode(child);

                            child.InvalidateItem();
                        }
                    }

                    // Persisted from the parent StorageServicesNode.
                    TalraRo.AzureXplorer.Helpers.PersistenceHelper.PersistAccounts(node.ParentNode);
                }
            }
        }
        #endregion

        #region AddContainer
        /// <summary>
        /// Creates a container through CreateContainerController and adds its node. If the list
        /// still shows its placeholder, the placeholder is removed and the node marked loaded
        /// first, so the new container becomes the list's only child instead of sitting beside the
        /// placeholder.
        /// </summary>
        [CommandId(4358)]
        public class AddContainer : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.StorageContainersNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                // The as-cast depends on OnQueryStatus making the command available only on a
                // StorageContainersNode.
                var containersNode = this.SelectedNode as TalraRo.AzureXplorer.Hierarchy.StorageContainersNode;
                var controller = new TalraRo.AzureXplorer.UI.CreateContainerController(((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)containersNode.ManagerNode).Connection);
                if (controller.ShowDialog() == DialogResult.OK)
                {
                    var container = controller.Model.Container;
                    if (containersNode.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode)
                    {
                        containersNode.RemoveChild(containersNode.FirstChild);
                        // With IsLoaded set, the node's children consist of the new container
                        // alone until a Refresh reconciles them with the server.
                        containersNode.IsLoaded = true;
                    }

                    containersNode.AddChild(new TalraRo.AzureXplorer.Hierarchy.StorageContainerNode(containersNode.ManagerNode, container));
                }
            }
        }
        #endregion

        #region AddTable
        /// <summary>
        /// Same flow as AddContainer for tables: CreateTableController, placeholder removal when
        /// needed, then a StorageTableNode for the new table.
        /// </summary>
        [CommandId(4359)]
        public class AddTable : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.StorageTablesNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var tablesNode = this.SelectedNode as TalraRo.AzureXplorer.Hierarchy.StorageTablesNode;
                var controller = new TalraRo.AzureXplorer.UI.CreateTableController(((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)tablesNode.ManagerNode).Connection);
                if (controller.ShowDialog() == DialogResult.OK)
                {
                    var table = controller.Model.Table;
                    if (tablesNode.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode)
                    {
                        // Only the placeholder is removed, and only when it is the first child;
                        // loaded lists keep their children.
                        tablesNode.RemoveChild(tablesNode.FirstChild);
                        tablesNode.IsLoaded = true;
                    }

                    tablesNode.AddChild(new TalraRo.AzureXplorer.Hierarchy.StorageTableNode(tablesNode.ManagerNode, table));
                }
            }
        }
        #endregion

        #region AddQueue
        /// <summary>
        /// Same flow for storage queues with CreateQueueController; the model's Queue becomes the
        /// new StorageQueueNode.
        /// </summary>
        [CommandId(4360)]
        public class AddQueue : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var queuesNode = this.SelectedNode as TalraRo.AzureXplorer.Hierarchy.StorageQueuesNode;
                var controller = new TalraRo.AzureXplorer.UI.CreateQueueController(((TalraRo.AzureXplorer.Hierarchy.StorageAccountHierarchyManager)queuesNode.ManagerNode).Connection);
                if (controller.ShowDialog() == DialogResult.OK)
                {
                    var table = controller.Model.Queue;
                    // Removing the placeholder and setting IsLoaded happen together, as in the
                    // other Add handlers.
                    if (queuesNode.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode)
                    {
                        queuesNode.RemoveChild(queuesNode.FirstChild);
                        queuesNode.IsLoaded = true;
                    }

                    queuesNode.AddChild(new TalraRo.AzureXplorer.Hierarchy.StorageQueueNode(queuesNode.ManagerNode, table));
                }
            }
        }
        #endregion

        #region AddServiceBusQueue
        /// <summary>
        /// Creates a Service Bus queue with a form given the namespace connection, then adds a
        /// ServiceNamespaceQueueNode. The using block disposes the form after the model has been
        /// read.
        /// </summary>
        [CommandId(4386)]
        public class AddServiceBusQueue : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueuesNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var queuesNode = this.SelectedNode as TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueuesNode;
                using (var form = new TalraRo.AzureXplorer.UI.CreateServiceBusQueueForm(((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager)queuesNode.ManagerNode).Connection))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var queue = form.Controller.Model.Queue;
                        // Same placeholder handling as the storage Add commands.
                        if (queuesNode.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode)
                        {
                            queuesNode.RemoveChild(queuesNode.FirstChild);
                            queuesNode.IsLoaded = true;
                        }

                        queuesNode.AddChild(new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceQueueNode(queuesNode.ManagerNode, queue));
                    }
                }
            }
        }
        #endregion

        #region AddServiceBusTopic
        /// <summary>
        /// Creates a Service Bus topic with CreateServiceBusTopicForm and adds a
        /// ServiceNamespaceTopicNode, handling the placeholder the same way.
        /// </summary>
        [CommandId(4387)]
        public class AddServiceBusTopic : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicsNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var topicsNode = this.SelectedNode as TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicsNode;
                using (var form = new TalraRo.AzureXplorer.UI.CreateServiceBusTopicForm(((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager)topicsNode.ManagerNode).Connection))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var topic = form.Controller.Model.Topic;
                        if (topicsNode.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode)
                        {
                            topicsNode.RemoveChild(topicsNode.FirstChild);
                            topicsNode.IsLoaded = true;
                        }

                        topicsNode.AddChild(new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode(topicsNode.ManagerNode, topic));
                    }
                }
            }
        }
        #endregion

        #region AddServiceBusSubscription
        /// <summary>
        /// Creates a subscription on the selected topic. The form receives the namespace connection
        /// and the topic, and the new node also carries that topic.
        /// </summary>
        [CommandId(4388)]
        public class AddServiceBusSubscription : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var topicNode = this.SelectedNode as TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceTopicNode;
                using (var form = new TalraRo.AzureXplorer.UI.CreateServiceBusSubscriptionForm(((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager)topicNode.ManagerNode).Connection, topicNode.Topic))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var subscription = form.Controller.Model.Subscription;
                        if (topicNode.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode)
                        {
                            topicNode.RemoveChild(topicNode.FirstChild);
                            topicNode.IsLoaded = true;
                        }

                        // The node gets topicNode.Topic, matching what RefreshServiceBusTopic
                        // passes for subscriptions it finds.
                        topicNode.AddChild(new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode(topicNode.ManagerNode, topicNode.Topic, subscription));
                    }
                }
            }
        }
        #endregion

        #region AddServiceBusRule
        /// <summary>
        /// Creates a rule on the selected Service Bus subscription. The form and the new node both
        /// receive the topic and the subscription that the rule belongs to.
        /// </summary>
        [CommandId(4389)]
        public class AddServiceBusRule : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var subscriptionNode = this.SelectedNode as TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceSubscriptionNode;
                using (var form = new TalraRo.AzureXplorer.UI.CreateServiceBusRuleForm(((TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceHierarchyManager)subscriptionNode.ManagerNode).Connection, subscriptionNode.Topic, subscriptionNode.Subscription))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var rule = form.Controller.Model.Rule;
                        if (subscriptionNode.FirstChild is TalraRo.AzureXplorer.Hierarchy.NotLoadedNode)
                        {
                            subscriptionNode.RemoveChild(subscriptionNode.FirstChild);
                            subscriptionNode.IsLoaded = true;
                        }

                        // The topic, subscription and rule triple matches what
                        // RefreshServiceBusSubscription uses for rules it finds.
                        subscriptionNode.AddChild(new TalraRo.AzureXplorer.Hierarchy.ServiceNamespaceRuleNode(subscriptionNode.ManagerNode, subscriptionNode.Topic, subscriptionNode.Subscription, rule));
                    }
                }
            }
        }
        #endregion

        #region OpenQuery
        /// <summary>
        /// Opens a query on the selected table by calling the node's own OpenQuery; this handler
        /// adds nothing beyond the type check in OnQueryStatus.
        /// </summary>
        [CommandId(4370)]
        public class OpenQuery : BaseCommandHandler
        {
            protected override void OnQueryStatus(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode;
                command.Visible = command.Enabled = node is TalraRo.AzureXplorer.Hierarchy.StorageTableNode;
            }

            protected override void OnExecute(Microsoft.VisualStudio.Shell.OleMenuCommand command)
            {
                var node = this.SelectedNode as TalraRo.AzureXplorer.Hierarchy.StorageTableNode;
                node.OpenQuery();
            }
        }
        #endregion
    }
}
