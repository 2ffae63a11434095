/*
 * Fills a storage account's Tables node when it is about to expand. If the license check fails, it
 * adds an ExpiredNode instead. Otherwise it gives PopulateNode two callbacks. The first lists the
 * account's table names. The second adds one StorageTableNode per name inside a
 * BeginUpdate/EndUpdate pair and then asks the hierarchy window to expand the node.
 */
using System.Collections.Generic;
using System.Linq;
using TalraRo.AzureXplorer.Services.TableService;
using TalraRo.AzureXplorer.Services;
using VSXtra;
using VSXtra.Hierarchy;
using TalraRo.Licensing.Helpers;

namespace TalraRo.AzureXplorer.Hierarchy {
	[HierarchyBitmap("Tables")]
	public sealed class StorageTablesNode : AzureHierarchyNode {

		public StorageTablesNode(StorageAccountHierarchyManager manager)
			: base(manager, Resources.TableServices) {
		}

		protected override void OnBeforeExpanded() {
			base.OnBeforeExpanded();

			if(!LicenseHelper.HasValidLicense()) {
				AddChild(new ExpiredNode(ManagerNode));
				return;
			}

			PopulateNode(() => {
				// The manager's Connection is converted to a storage account for TableStorage.
				// ToList reads the whole listing inside this callback, so the second callback
				// receives a finished List<string>.
				var account = ((StorageAccountHierarchyManager)ManagerNode).Connection.ToStorageAccount();
				IEnumerable<string> tables = new TableStorage(account).ListTables();
				return tables == null ? null : tables.ToList();
			}, result => {
				BeginUpdate();
				try {
					foreach(string name in (List<string>)result)
						AddChild(new StorageTableNode(ManagerNode, name));
				} finally {
					// Because this sits in finally, the update batch is closed and the node
					// expanded even if adding a child throws.
					EndUpdate();
					ManagerNode.UIHierarchyWindow.ExpandNode(ManagerNode, HierarchyId, false);
				}
			});
		}
	}
}
