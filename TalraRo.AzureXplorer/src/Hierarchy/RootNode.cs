/*
 * Top node of the explorer tree. It has the Azure icon and a caption supplied by the caller, and
 * adds nothing to the base node's behaviour.
 */
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Helpers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using VSXtra.Hierarchy;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("Azure")]
    [UseInnerHierarchyImages]
    public sealed class RootNode : HierarchyNode
    {
        public RootNode(AzureHierarchyManager manager, string caption)
            : base(manager, caption)
        {
        }
    }
}
