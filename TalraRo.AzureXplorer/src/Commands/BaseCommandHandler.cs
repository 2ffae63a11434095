/*
 * Base for menu command handlers that act on the selection in the explorer tool window. The
 * selection is read fresh from the window's hierarchy manager on each access.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.VisualStudio.Shell;
namespace TalraRo.AzureXplorer.Commands {
	internal class BaseCommandHandler : VSXtra.Commands.MenuCommandHandler {
		protected IList<VSXtra.Hierarchy.HierarchyNode> SelectedNodes {
			get {
				// Passing false does not create the window, so the result is null when it has not
				// been opened.
				var window = VSXtra.Package.PackageBase.GetPackageInstance<AzureXplorerPackage>().FindToolWindow<AzureXplorerToolWindow>(0, false);
				if (window == null) {
					return null;
				}
				// Null when the selection root is not a HierarchyManager for this package.
				var manager = window.FindCommonSelectionRoot() as VSXtra.Hierarchy.HierarchyManager<AzureXplorerPackage>;
				if (manager == null) {
					return null;
				}
				return manager.GetSelectedNodes(true);
			}
		}

		protected VSXtra.Hierarchy.HierarchyNode SelectedNode {
			get {
				var nodes = this.SelectedNodes;
				if (nodes != null) {
					// Takes the first selected node, or null when nothing is selected.
					return nodes.FirstOrDefault();
				}
				return null;
			}
		}
	}
}
