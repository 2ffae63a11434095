/*
 * Builds the tree that holds the Azure explorer's nodes. The tree has a root node with
 * ExpandByDefault set to true, and three group nodes below it: Service Bus, storage services and
 * subscription services. Each group gets one child for every entry loaded by PersistenceHelper,
 * and each child nests its own hierarchy manager built from that entry. If the license check
 * fails, the root gets only an ExpiredNode. The class also sends the standard Delete command and
 * its status query to DeleteCommandHelper, passing the first selected node. Hierarchy command 1
 * opens the selected node's context menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using VSXtra;
using VSXtra.Commands;
using VSXtra.Hierarchy;
using VSXtra.Shell;
using TalraRo.AzureXplorer.Commands;
using TalraRo.Licensing.Helpers;

namespace TalraRo.AzureXplorer.Hierarchy {
	[UseInnerHierarchyImages]
	public sealed class AzureHierarchyManager : HierarchyManager<AzureXplorerPackage>, ICommandGuidProvider {

		#region ICommandGuidProvider Members

		public Guid CommandGuid {
			get { return GuidList.guidAzureXplorerCmdSet; }
		}

		#endregion

		protected override HierarchyNode CreateHierarchyRoot() {
			return new RootNode(this, Resources.WindowsAzure) { ExpandByDefault = true };
		}

		protected override void InitializeHierarchyRoot(HierarchyNode root) {
			// Without a valid license, no service groups are built at all. The root holds just the
			// ExpiredNode, and the method returns early.
			if(!LicenseHelper.HasValidLicense()) {
				root.AddChild(new ExpiredNode(this));
				return;
			}

			HierarchyNode node = new ServiceBusNode(this);
			// A null list skips the loop, but the empty group node is still added to the root.
			List<IServiceNamespaceProperties> namespaces = PersistenceHelper.LoadServiceNamespaces();
			if(namespaces != null) {
				foreach(IServiceNamespaceProperties properties in namespaces) {
					// Each child is created against the group's ManagerNode and then nests its own
					// manager before AddChild, so every namespace gets a separate hierarchy.
					var child = new ServiceNamespaceNode(node.ManagerNode);
					child.NestHierarchy(new ServiceNamespaceHierarchyManager(properties));
					node.AddChild(child);
				}
			}
			root.AddChild(node);

			node = new StorageServicesNode(this);
			List<Common.IStorageAccount> accounts = PersistenceHelper.LoadAccounts();
			if(accounts != null) {
				foreach(Common.IStorageAccount account in accounts) {
					var child = new StorageAccountNode(node.ManagerNode);
					// The cast on the second branch gives the conditional a common type,
					// IStorageAccountProperties. Accounts with IsDevStorage use the dev-storage
					// properties.
					child.NestHierarchy(new StorageAccountHierarchyManager(account.IsDevStorage ? DevStorageAccountProperties.FromStorageAccount(account) : (IStorageAccountProperties)StorageAccountProperties.FromStorageAccount(account)));
					node.AddChild(child);
				}
			}
			root.AddChild(node);

			node = new SubscriptionServicesNode(this);
			{
				List<Common.ISubscriptionProperties> subscriptions = PersistenceHelper.LoadSubscriptions();
				if(subscriptions != null) {
					foreach(Common.ISubscriptionProperties properties in subscriptions) {
						var child = new SubscriptionNode(node.ManagerNode);
						child.NestHierarchy(new SubscriptionHierarchyManager(properties));
						node.AddChild(child);
					}
				}
				root.AddChild(node);
			}
		}


		[VsCommandId(VSConstants.VSStd97CmdID.Delete), CommandExecMethod]
		void Delete() {
			// Only the first selected node is handed over. FirstOrDefault passes null when nothing
			// is selected.
			DeleteCommandHelper.Execute(GetSelectedNodes(true).FirstOrDefault());
		}

		[VsCommandId(VSConstants.VSStd97CmdID.Delete), CommandStatusMethod]
		void CanDelete(OleMenuCommand command) {
			// The status handler for the same Delete command checks the same first selected node.
			DeleteCommandHelper.QueryStatus(GetSelectedNodes(true).FirstOrDefault(), command);
		}


		[HierarchyCommandIdAttribute(1)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		[CommandExecMethod]
		void ShowContextMenu(HierarchyCommandContext context) {
			// Falls back to the current mouse position. If the command carries a uint InValue,
			// that value holds packed screen coordinates: the low 16 bits are X and the high bits
			// are Y. For example, 0x00C80064 gives X=100, Y=200.
			Point p = Control.MousePosition;
			if(context.EventArgs != null && context.EventArgs is OleMenuCmdEventArgs) {
				uint? input = ((OleMenuCmdEventArgs)context.EventArgs).InValue as uint?;
				if(input.HasValue) {
					p.X = (int)input.Value & 0xffff;
					p.Y = (int)input.Value >> 16;
				}
			}
			// A node without a ContextMenuCommandID shows no menu.
			if(context.Node != null) {
				CommandID contextMenu = context.Node.ContextMenuCommandID;
				if(contextMenu != null) {
					IMenuCommandService mcs = context.Node.ManagerNode.Package.GetService<IMenuCommandService>();
					mcs.ShowContextMenu(contextMenu, p.X, p.Y);
				}
			}
		}
	}
}
