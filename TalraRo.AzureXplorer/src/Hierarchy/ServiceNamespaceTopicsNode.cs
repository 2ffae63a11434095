/*
 * Fills a node with the Service Bus topics of a namespace as it is about to expand. When no valid
 * license is found, it adds a single expiry node instead.
 */
using System.Linq;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using Microsoft.ServiceBus.Messaging;
using Microsoft.ServiceBus;
using Microsoft.VisualStudio.Shell.Interop;
using VSXtra;
using VSXtra.Hierarchy;
using TalraRo.Licensing.Helpers;

namespace TalraRo.AzureXplorer.Hierarchy
{
	[HierarchyIcon("Queues")]
	public sealed class ServiceNamespaceTopicsNode : AzureHierarchyNode
	{
		public ServiceNamespaceTopicsNode(ServiceNamespaceHierarchyManager manager)
			: base(manager, Resources.Topics)
		{
		}

		protected override void OnBeforeExpanded()
		{
			base.OnBeforeExpanded();

			if (!LicenseHelper.HasValidLicense())
			{
				AddChild(new ExpiredNode(ManagerNode));
			}
			else
			{

			// PopulateNode gets a loader that fetches the namespace's topics sorted by path, and a
			// handler that receives that list as an object and adds one child per topic.
			PopulateNode(
				delegate
				{
					ServiceNamespaceHierarchyManager manager = (ServiceNamespaceHierarchyManager)ManagerNode;
					NamespaceManager nm = ServiceBusHelper.CreateNamespaceManager(manager.Connection);
					var topics = nm.GetTopics();
					return (topics == null ? null : topics.OrderBy(x => x.Path).ToList());
				},
				delegate(object result)
				{
					BeginUpdate();
					try
					{
						foreach (TopicDescription item in (System.Collections.Generic.List<TopicDescription>)result)
						{
							AddChild(new ServiceNamespaceTopicNode(ManagerNode, item));
						}
					}
					finally
					{
						// Updates are closed and ExpandNode is called even if adding a child
						// throws.
						EndUpdate();
						ManagerNode.UIHierarchyWindow.ExpandNode(ManagerNode, HierarchyId, false);
					}
				}
			);
			}
		}
	}
}
