/*
 * Builds the tree for one Service Bus namespace connection. The root node wraps the connection.
 * Without a valid license, the root gets a single ExpiredNode. Otherwise it gets a queues group
 * and a topics group, and each group starts with a NotLoadedNode child. A double-click command
 * handler passes the click on to the node.
 */
using System;

using TalraRo.AzureXplorer.UI;

using Microsoft.ServiceBus.Messaging;
using Microsoft.VisualStudio;

using VSXtra.Selection;

namespace TalraRo.AzureXplorer.Hierarchy {
	public sealed class ServiceNamespaceHierarchyManager : VSXtra.Hierarchy.HierarchyManager<AzureXplorerPackage> {

		public ServiceNamespaceHierarchyManager(IServiceNamespaceProperties connection) {
			if (connection == null) {
				// The connection is required, because CreateHierarchyRoot passes it to the root
				// node.
				throw new ArgumentNullException("connection");
			}

			Connection = connection;
		}

		public IServiceNamespaceProperties Connection { get; internal set; }

		protected override VSXtra.Hierarchy.HierarchyNode CreateHierarchyRoot() {
			return new ServiceNamespaceRootNode(this, Connection);
		}

		protected override void InitializeHierarchyRoot(VSXtra.Hierarchy.HierarchyNode root) {

			// Without a valid license, no service nodes are created.
			if (!TalraRo.Licensing.Helpers.LicenseHelper.HasValidLicense()) {
				root.AddChild(new ExpiredNode(this));
				return;
			}

			Type[] nodeTypes = {
				                   typeof(ServiceNamespaceQueuesNode),
				                   typeof(ServiceNamespaceTopicsNode)
			                   };

			foreach (Type nodeType in nodeTypes) {
				// Each group type must have a constructor that takes this manager as its only
				// argument, or CreateInstance throws.
				VSXtra.Hierarchy.HierarchyNode node = (VSXtra.Hierarchy.HierarchyNode)Activator.CreateInstance(nodeType, this);
				// A placeholder child stands in for the group's real contents before they are
				// loaded.
				node.AddChild(new NotLoadedNode(this));
				root.AddChild(node);
			}
		}

		[VSXtra.Commands.HierarchyCommandId((uint)CommandIds.DoubleClickCommand)]
		[VSXtra.Commands.HierarchyCommandId((uint)CommandIds.DirectoryDoubleClickCommand)]
		[VSXtra.Commands.CommandExecMethod]
		private static void DoubleClick(VSXtra.Hierarchy.HierarchyCommandContext context) {
			// Plain double-clicks and directory double-clicks both land here. Only
			// AzureHierarchyNode instances handle them, and any other node reports not supported.
			var hierarchyNode = context.Node as AzureHierarchyNode;
			if (hierarchyNode != null) {
				hierarchyNode.OnDoubleClick();
				context.SetReturnStatus(VSConstants.S_OK);
			} else {
				context.SetReturnStatus(unchecked((int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED));
			}
		}
	}
}
