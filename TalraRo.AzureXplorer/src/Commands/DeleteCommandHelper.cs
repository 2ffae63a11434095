/*
 * Implements the explorer's delete command. QueryStatus enables it for a fixed set of node types,
 * and Execute asks the user to confirm before branching on the node's type. Storage account,
 * subscription and service namespace nodes are only taken out of the tree: their nested hierarchy
 * is disposed and the parent's list is persisted. Every other supported node deletes a remote
 * resource through one of three PerformDelete overloads. Each overload gets the connection from
 * the node's manager, runs the delete callback, and removes the node from its parent only if the
 * callback returns without throwing. If the callback throws, the error is shown in a message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Hierarchy;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel.Design;
using VSXtra.Commands;
using VSXtra.Hierarchy;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Commands
{
    /// <summary>
    /// Holds no state; each delete reads what it needs from the node passed in.
    /// </summary>
    internal static class DeleteCommandHelper
    {
        /// <summary>
        /// Overload for resources reached through a subscription; callers pick it by declaring the
        /// lambda parameter as ISubscriptionProperties. The node's manager must be a
        /// SubscriptionHierarchyManager. The cast runs before the try, so a mismatch throws to the
        /// caller rather than showing a message box.
        /// </summary>
        private static void PerformDelete<T>(T node, Action<ISubscriptionProperties> callback) where T : AzureHierarchyNode
        {
            var connection = ((SubscriptionHierarchyManager)node.ManagerNode).Subscription;
            VsUIShell.SetWaitCursor();

            try
            {
                // The remote delete runs first, so a failure leaves the node in the tree and skips
                // the two lines after it.
                callback(connection);
                node.ParentNode.RemoveChild(node);
                // The parent is redrawn after the child is removed, so the tree shows the removal.
                node.ParentNode.InvalidateItem();
            }
            catch (Exception e)
            {
                // Any exception from the callback or the tree update ends here and is shown as an
                // error dialog; it is not rethrown.
                VsMessageBox.Show(e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same flow as the subscription overload, but the manager must be a
        /// StorageAccountHierarchyManager and its Connection is passed to the callback.
        /// </summary>
        private static void PerformDelete<T>(T node, Action<IStorageAccountProperties> callback) where T : AzureHierarchyNode
        {
            var connection = ((StorageAccountHierarchyManager)node.ManagerNode).Connection;
            VsUIShell.SetWaitCursor();

            try
            {
                callback(connection);
                node.ParentNode.RemoveChild(node);
                node.ParentNode.InvalidateItem();
            }
            catch (Exception e)
            {
                VsMessageBox.Show(e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same flow again, for Service Bus entities. The manager must be a
        /// ServiceNamespaceHierarchyManager.
        /// </summary>
        private static void PerformDelete<T>(T node, Action<IServiceNamespaceProperties> callback) where T : AzureHierarchyNode
        {
            var connection = ((ServiceNamespaceHierarchyManager)node.ManagerNode).Connection;
            VsUIShell.SetWaitCursor();

            try
            {
                callback(connection);
                node.ParentNode.RemoveChild(node);
                node.ParentNode.InvalidateItem();
            }
            catch (Exception e)
            {
                VsMessageBox.Show(e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void DeleteContainer(StorageContainerNode node)
        {
            PerformDelete(node, (IStorageAccountProperties connection) =>
            {
                // A fresh blob client is built from the account on each delete; the container is
                // addressed by the name stored on the node.
                var service = new Services.BlobService.BlobStorage(connection.ToStorageAccount());
                service.DeleteContainer(node.Container.Name);
            });
        }

        private static void DeleteTable(StorageTableNode node)
        {
            PerformDelete(node, (IStorageAccountProperties connection) =>
            {
                var service = new Services.TableService.TableStorage(connection.ToStorageAccount());
                // The table is deleted by the node's Caption, so the caption has to equal the
                // table name.
                service.DeleteTable(node.Caption);
            });
        }

        private static void DeleteQueue(StorageQueueNode node)
        {
            PerformDelete(node, (IStorageAccountProperties connection) =>
            {
                var service = new Services.QueueService.QueueStorage(connection.ToStorageAccount());
                service.DeleteQueue(node.Queue.Name);
            });
        }

        private static void DeleteSqlServer(SqlServerNode node)
        {
            // The typed lambda parameter selects the subscription overload. The deletion itself is
            // done by the server object held on the node.
            PerformDelete(node, (ISubscriptionProperties connection) =>
            {
                node.Server.Delete();
            });
        }

        private static void DeleteSubscriptionStorageAccountNode(SubscriptionStorageAccountNode node)
        {
            PerformDelete(node, (ISubscriptionProperties connection) =>
            {
                node.StorageAccount.Delete();
            });
        }

        private static void DeleteAffinityGroup(AffinityGroupNode node)
        {
            PerformDelete(node, (ISubscriptionProperties connection) =>
            {
                node.AffinityGroup.Delete();
            });
        }

        private static void DeleteTrafficProfile(TrafficProfileNode node)
        {
            PerformDelete(node, (ISubscriptionProperties connection) =>
            {
                node.TrafficProfile.Delete();
            });
        }

        private static void DeleteHostedService(HostedServiceNode node)
        {
            PerformDelete(node, (ISubscriptionProperties connection) =>
            {
                node.HostedService.Delete();
            });
        }

        /// <summary>
        /// Each Service Bus delete creates its own namespace manager from the namespace properties,
        /// and the queue is addressed by its path.
        /// </summary>
        private static void DeleteServiceBusQueue(ServiceNamespaceQueueNode node)
        {
            PerformDelete(node, (IServiceNamespaceProperties ns) =>
            {
                var manager = ServiceBusHelper.CreateNamespaceManager(ns);
                manager.DeleteQueue(node.Queue.Path);
            });
        }

        private static void DeleteServiceBusTopic(ServiceNamespaceTopicNode node)
        {
            PerformDelete(node, (IServiceNamespaceProperties ns) =>
            {
                var manager = ServiceBusHelper.CreateNamespaceManager(ns);
                manager.DeleteTopic(node.Topic.Path);
            });
        }

        private static void DeleteServiceBusSubscription(ServiceNamespaceSubscriptionNode node)
        {
            PerformDelete(node, (IServiceNamespaceProperties ns) =>
            {
                var manager = ServiceBusHelper.CreateNamespaceManager(ns);
                // A subscription is identified by its topic's path plus its own name, both read
                // from the node.
                manager.DeleteSubscription(node.Topic.Path, node.Subscription.Name);
            });
        }

        private static void DeleteServiceBusRule(ServiceNamespaceRuleNode node)
        {
            PerformDelete(node, (IServiceNamespaceProperties ns) =>
            {
                // Rules are removed through a subscription client from a messaging factory, not
                // through the namespace manager.
                var factory = ServiceBusHelper.CreateMessagingFactory(ns);
                var client = factory.CreateSubscriptionClient(node.Topic.Path, node.Subscription.Name);

                try
                {
                    client.RemoveRule(node.Rule.Name);
                }
                finally
                {
                    // The client is closed whether RemoveRule succeeds or throws. An exception
                    // still reaches PerformDelete, which shows it and keeps the node.
                    client.Close();
                }
            });
        }

        /// <summary>
        /// Enables the command for exactly the 15 node types that Execute handles. The two lists
        /// must change together, or the command is offered on a node it does nothing for, or hidden
        /// from one it supports.
        /// </summary>
        public static void QueryStatus(HierarchyNode node, OleMenuCommand command)
        {
            command.Enabled =
                node is StorageAccountNode ||
                node is SubscriptionNode ||
                node is StorageContainerNode ||
                node is StorageTableNode ||
                node is StorageQueueNode ||
                node is AffinityGroupNode ||
                node is HostedServiceNode ||
                node is SqlServerNode ||
                node is SubscriptionStorageAccountNode ||
                node is ServiceNamespaceNode ||
                node is ServiceNamespaceQueueNode ||
                node is ServiceNamespaceTopicNode ||
                node is ServiceNamespaceSubscriptionNode ||
                node is ServiceNamespaceRuleNode ||
                node is TrafficProfileNode;
        }

        public static void Execute(HierarchyNode node)
        {
            // Button1 (Yes) is the default. Any other answer, including closing the dialog, leaves
            // the tree and the resources untouched.
            if (VsMessageBox.Show(Resources.SureToDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
            {
                return;
            }

            // These three types are local connection entries, not remote resources; no service
            // call is made for them.
            if (node is StorageAccountNode ||
                node is SubscriptionNode ||
                node is ServiceNamespaceNode)
            {
                // The node is detached before its nested hierarchy is disposed, so the tree no
                // longer holds a disposed child.
                node.ParentNode.RemoveChild(node);
                node.ParentNode.InvalidateItem();
                (node.NestedHierarchy as IDisposable).Dispose();

                if (node is StorageAccountNode)
                {
                    // Persistence is called with the parent after the child is gone, so what it
                    // stores reflects the removal.
                    PersistenceHelper.PersistAccounts(node.ParentNode);
                }
                else if (node is SubscriptionNode)
                {
                    PersistenceHelper.PersistSubscriptions(node.ParentNode);
                }
                else if (node is ServiceNamespaceNode)
                {
                    PersistenceHelper.PersistServiceNamespaces(node.ParentNode);
                }
            }
            else if (node is StorageContainerNode)
            {
                DeleteContainer(node as StorageContainerNode);
            }
            else if (node is StorageTableNode)
            {
                DeleteTable(node as StorageTableNode);
            }
            else if (node is StorageQueueNode)
            {
                DeleteQueue(node as StorageQueueNode);
            }
            else if (node is HostedServiceNode)
            {
                DeleteHostedService(node as HostedServiceNode);
            }
            else if (node is SqlServerNode)
            {
                DeleteSqlServer(node as SqlServerNode);
            }
            else if (node is AffinityGroupNode)
            {
                DeleteAffinityGroup(node as AffinityGroupNode);
            }
            else if (node is SubscriptionStorageAccountNode)
            {
                DeleteSubscriptionStorageAccountNode(node as SubscriptionStorageAccountNode);
            }
            else if (node is ServiceNamespaceQueueNode)
            {
                DeleteServiceBusQueue(node as ServiceNamespaceQueueNode);
            }
            else if (node is ServiceNamespaceTopicNode)
            {
                DeleteServiceBusTopic(node as ServiceNamespaceTopicNode);
            }
            else if (node is ServiceNamespaceSubscriptionNode)
            {
                DeleteServiceBusSubscription(node as ServiceNamespaceSubscriptionNode);
            }
            else if (node is ServiceNamespaceRuleNode)
            {
                DeleteServiceBusRule(node as ServiceNamespaceRuleNode);
            }
            else if (node is TrafficProfileNode)
            {
                DeleteTrafficProfile(node as TrafficProfileNode);
            }
        }
    }
}
