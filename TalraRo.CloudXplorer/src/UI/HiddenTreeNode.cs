/*
 * A TreeNode subclass that adds no members of its own, so only its type sets it apart from other
 * nodes.
 */
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI
{
    class HiddenTreeNode : TreeNode
    {
        public HiddenTreeNode()
        {
        }
    }
}
