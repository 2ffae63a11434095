/*
 * A TreeNode subclass with no members of its own, so only its type sets these nodes apart from
 * plain ones.
 */
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.UI {
    internal class GroupTreeNode : TreeNode {
        /// <summary>
        /// Constructor
        /// </summary>
        public GroupTreeNode() {
        }
    }
}
