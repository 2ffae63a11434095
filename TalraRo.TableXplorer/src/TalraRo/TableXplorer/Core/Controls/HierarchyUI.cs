using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalraRo.TableXplorer.UI;

namespace TalraRo.TableXplorer.Core.Controls
{
    /// <summary>
    /// A nav-bar group's content: the filter box over the tree of accounts and tables.
    /// </summary>
    internal class HierarchyUI : UserControl
    {
        public HierarchyUI()
        {
            TreeView = new ExtendedTreeList { Dock = DockStyle.Fill, Name = "treeView" };
            FilterEdit = new ButtonEdit { Dock = DockStyle.Top, Name = "filterEdit" };
            Controls.Add(TreeView);
            Controls.Add(FilterEdit);
        }

        public ExtendedTreeList TreeView { get; private set; }

        public ButtonEdit FilterEdit { get; private set; }
    }
}
