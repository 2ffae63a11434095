/*
 * Placeholder tree node that shows only a fixed expiry message, drawn with the Subscriptions
 * bitmap.
 */
using System.Windows.Forms;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
	[HierarchyBitmap("Subscriptions")]
	public sealed class ExpiredNode : HierarchyNode
	{
		public ExpiredNode(IHierarchyManager manager)
			: base(manager, "This AzureXplorer version has expired.")
		{

		}
	}
}
