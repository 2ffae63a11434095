/*
 * Keeps an ExtendedTreeList in step with a hierarchy of TreeNodeData. Initialize attaches the
 * image list and hooks the expand, focus and double-click events; after that, expanding a node
 * triggers its lazy load and double-clicking opens it. AddNode builds each node, calls its
 * Initialize and resolves its image. RefreshNodes reconciles one level against a fresh list,
 * keeping matches, deleting stale nodes and inserting new ones in natural sort order through
 * GetNodeIndex. Subclasses supply the ImageManager and may veto focus through CanFocusNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Infrastructure;
using TalraRo.TableXplorer.UI;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace TalraRo.TableXplorer.Hierarchy
{
    internal abstract class HierarchyManagerBase
    {
        public abstract ImageManager ImageManager { get; }
        public ExtendedTreeList TreeView { get; private set; }

        protected virtual void Initialize(ExtendedTreeList treeview) {
            this.TreeView = treeview;
            this.TreeView.SelectImageList = this.ImageManager.ImageList;
            this.TreeView.BeforeExpand += this.BeforeExpand;
            this.TreeView.FocusedNodeChanged += this.FocusedNodeChanged;
            this.TreeView.DoubleClick += this.TreeView_DoubleClick;
            this.TreeView.BeforeFocusNode += this.TreeView_BeforeFocusNode;
        }
        protected virtual bool CanFocusNode(CustomTreeListNode node) {
            return true;
        }

        /// <summary>
        /// Returns the leftmost insert position using a natural string compare. It assumes the
        /// nodes are already sorted and are all CustomTreeListNode. For example, with "a1", "a2",
        /// "a10" and text "a3": m=1 gives "a2"&lt;"a3", so l=2; m=2 gives "a10" not less than "a3",
        /// so r=2; the result is 2.
        /// </summary>
        public static int GetNodeIndex(TreeListNodes nodes, string text) {
            // Binary search through existing items to find an insert position.
            int m, l = 0;
            int r = nodes.Count;
            while (l < r) {
                m = l + ((r - l) / 2);
                string mval = ((CustomTreeListNode)nodes[m]).NodeData.Name;
                if (NativeMethods.StrCmpLogicalW(mval, text) < 0) {
                    l = m + 1;
                }
                else {
                    r = m;
                }
            }
            return l;
        }

        private void TreeView_DoubleClick(object sender, EventArgs e) {
            TreeListHitInfo hitInfo = this.TreeView.CalcHitInfo(this.TreeView.PointToClient(Control.MousePosition));
            if (hitInfo.Node != null) {
                CustomTreeListNode node = (CustomTreeListNode)hitInfo.Node;
                if (node.CanExecuteManage()) {
                    // A double-click opens the node with a topRows of 0 rather than null.
                    node.ExecuteManage(0);
                }
            }
        }

        private void FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            this.OnSelectedNodeChanged(EventArgs.Empty);
        }

        private void TreeView_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e) {
            // The subclass decides whether the clicked or keyed node may take focus.
            e.CanFocus = this.CanFocusNode((CustomTreeListNode)e.Node);
        }

        private void BeforeExpand(object sender, BeforeExpandEventArgs e) {
            ((CustomTreeListNode)e.Node).PopulateNode();
        }

        protected void OnSelectedNodeChanged(EventArgs e) {
            this.SelectedNodeChanged(this, e);
        }

        /// <summary>
        /// Starts with an empty delegate, so OnSelectedNodeChanged can raise it without a null
        /// check.
        /// </summary>
        public event EventHandler SelectedNodeChanged = delegate { };

        public void SetWaitCursor(bool wait) {
            this.TreeView.Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
        }

        public bool IsFocused
        {
            get
            {
                return this.TreeView.Focused;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return this.TreeView.IsDisposed;
            }
        }

        public CustomTreeListNode HotTrackNode
        {
            get
            {
                return (CustomTreeListNode)this.TreeView.HotTrackNode;
            }
        }

        public CustomTreeListNode SelectedNode
        {
            get
            {
                return (CustomTreeListNode)this.TreeView.FocusedNode;
            }
        }

        public TreeNodeData SelectedNodeData
        {
            get
            {
                var node = this.SelectedNode;
                return node != null ? node.NodeData : null;
            }
        }

        /// <summary>
        /// Detaches only the expand and focus-change handlers; the double-click and before-focus
        /// handlers stay attached.
        /// </summary>
        public virtual void Reset() {
            if (this.TreeView != null) {
                this.TreeView.BeforeExpand -= this.BeforeExpand;
                this.TreeView.FocusedNodeChanged -= this.FocusedNodeChanged;
            }
        }

        public void RefreshNodes(TreeListNode parent, IEnumerable<TreeNodeData> nodes) {
            this.SetWaitCursor(true);
            this.TreeView.BeginUpdate();
            try {
                // Keys by the data's own equality, so a node counts as kept when its data Equals a
                // fresh item; duplicate items in the input throw ArgumentException.
                var updatedChedren = nodes.ToDictionary(x => x, x => x);
                var children = parent == null ? this.TreeView.Nodes : parent.Nodes;
                // Walks backwards so RemoveAt does not shift the indices still to be visited.
                for (int i = children.Count - 1; i >= 0; i--) {
                    var node = (CustomTreeListNode)children[i];
                    if (updatedChedren.ContainsKey(node.NodeData)) {
                        updatedChedren.Remove(node.NodeData);
                    }
                    else {
                        children.RemoveAt(i);
                    }
                }
                // What is left in the dictionary is new data. Each insert computes its own sorted
                // position, so the dictionary's order does not matter.
                foreach (var child in updatedChedren) {
                    this.AddNode(parent, child.Value, GetNodeIndex(children, child.Value.Name));
                }
            }
            finally {
                this.TreeView.EndUpdate();
                this.SetWaitCursor(false);
            }
        }

        public bool ContainsNode(TreeListNode parent, TreeNodeData node) {
            var children = parent == null ? this.TreeView.Nodes : parent.Nodes;
            for (int i = 0; i < children.Count; i++) {
                // Uses value equality on the Tag, whereas RemoveNode(parent, node) compares
                // references.
                if (node.Equals(children[i].Tag)) {
                    return true;
                }
            }
            return false;
        }

        public void RemoveNode(TreeListNode child) {
            this.TreeView.DeleteNode(child);
        }

        public void RemoveNode(TreeListNode parent, TreeNodeData node) {
            for (int i = parent.Nodes.Count - 1; i >= 0; i--) {
                // Reference comparison on the Tag object, and only the first match is removed.
                if (parent.Nodes[i].Tag == node) {
                    parent.Nodes.RemoveAt(i);
                    break;
                }
            }
        }

        public void AddNodes(TreeListNode parent, IEnumerable<TreeNodeData> nodes) {
            foreach (var node in nodes) {
                this.AddNode(parent, node);
            }
        }

        public TreeListNode AddNode(TreeListNode parent, TreeNodeData node, int index = -1) {
            // The data object serves as both the single column value and the Tag that NodeData
            // reads.
            TreeListNode newNode = this.TreeView.AppendNode(new object[] { node }, parent, node);
            ((CustomTreeListNode)newNode).Initialize();
            if (index >= 0) {
                this.TreeView.SetNodeIndex(newNode, index);
            }
            // An explicit ImageIndex wins; the ImageKey is looked up only when the index is
            // negative.
            int imageIndex = node.ImageIndex;
            if (imageIndex < 0 && !String.IsNullOrEmpty(node.ImageKey)) {
                imageIndex = this.ImageManager.IndexOfKey(node.ImageKey);
            }
            newNode.ImageIndex = newNode.SelectImageIndex = imageIndex;
            return newNode;
        }
    }
}
