/*
 * Declares a hierarchy node that adds no behaviour to AzureHierarchyNode; only its two attributes,
 * a bitmap key and the inner-hierarchy caption marker, set it apart.
 */
using System.Windows.Forms;
using VSXtra;
using VSXtra.Hierarchy;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyBitmap("ServiceNamespace")]
    [UseInnerHierarchyCaption]
    public class ServiceNamespaceNode : AzureHierarchyNode
    {
        public ServiceNamespaceNode(IHierarchyManager manager)
            : base(manager)
        {
        }
    }
}
