// Stand-in for DevExpress WinForms: the tree list as a TreeView whose TreeNodes show a model of TreeListNodes (lazy children, hidden nodes, custom node classes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList
{
    public class BeforeExpandEventArgs : EventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
        public bool CanExpand { get; set; } = true;
    }

    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

    public class BeforeFocusNodeEventArgs : EventArgs
    {
        public BeforeFocusNodeEventArgs(TreeListNode oldNode, TreeListNode node)
        {
            OldNode = oldNode;
            Node = node;
        }

        public TreeListNode OldNode { get; }
        public TreeListNode Node { get; }
        public bool CanFocus { get; set; } = true;
    }

    public delegate void BeforeFocusNodeEventHandler(object sender, BeforeFocusNodeEventArgs e);

    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
        {
            OldNode = oldNode;
            Node = node;
        }

        public TreeListNode OldNode { get; }
        public TreeListNode Node { get; }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class CreateCustomNodeEventArgs : EventArgs
    {
        public CreateCustomNodeEventArgs(int nodeID, TreeListNodes owner, object tag)
        {
            NodeID = nodeID;
            Owner = owner;
            Tag = tag;
        }

        public int NodeID { get; }
        public TreeListNodes Owner { get; }
        public object Tag { get; }
        public TreeListNode Node { get; set; }
    }

    public delegate void CreateCustomNodeEventHandler(object sender, CreateCustomNodeEventArgs e);

    public class TreeListHitInfo
    {
        internal TreeListHitInfo(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
    }

    public class TreeListOptionsBehavior
    {
        private readonly TreeList m_treeList;

        internal TreeListOptionsBehavior(TreeList treeList)
        {
            m_treeList = treeList;
        }

        /// <summary>Whether a node's text may be edited in place.</summary>
        public bool Editable { get => m_treeList.LabelEdit; set => m_treeList.LabelEdit = value; }
    }

    public class TreeListNodesIterator
    {
        private readonly TreeList m_treeList;

        internal TreeListNodesIterator(TreeList treeList)
        {
            m_treeList = treeList;
        }

        /// <summary>Runs the operation on every node, hidden ones included, parents before children.</summary>
        public void DoOperation(TreeListOperation operation) => Visit(m_treeList.Nodes, operation);

        private static void Visit(TreeListNodes nodes, TreeListOperation operation)
        {
            foreach (TreeListNode node in nodes.ToList())
            {
                operation.Execute(node);
                if (operation.NeedsVisitChildren(node)) Visit(node.Nodes, operation);
            }
        }
    }

    /// <summary>
    /// A tree of TreeListNodes shown in a TreeView. A node whose HasChildren is set but that has no
    /// child nodes yet shows an expand button; expanding it raises BeforeExpand so that the
    /// children can be loaded, and it opens once they are there.
    /// </summary>
    public class TreeList : TreeView, ISupportInitialize
    {
        private int m_nextId;
        private object m_selectImageList;
        private TextEdit m_editor;

        public TreeList()
        {
            Nodes = new TreeListNodes(this, null);
            NodesIterator = new TreeListNodesIterator(this);
            OptionsBehavior = new TreeListOptionsBehavior(this);
            HideSelection = false;
        }

        public new TreeListNodes Nodes { get; }
        public TreeListNodesIterator NodesIterator { get; }
        public TreeListOptionsBehavior OptionsBehavior { get; }
        internal TreeNodeCollection ViewNodes => base.Nodes;

        /// <summary>An ImageCollection or ImageList of the node images.</summary>
        public object SelectImageList
        {
            get => m_selectImageList;
            set
            {
                m_selectImageList = value;
                ImageList = ImageCollection.ToImageList(value);
            }
        }

        public TreeListNode FocusedNode
        {
            get => SelectedNode?.Tag as TreeListNode;
            set => SelectedNode = value?.ViewNode != null && value.ViewNode.TreeView == this ? value.ViewNode : null;
        }

        /// <summary>The node under the mouse pointer.</summary>
        public TreeListNode HotTrackNode => GetNodeAt(PointToClient(MousePosition))?.Tag as TreeListNode;

        /// <summary>A stand-in editor object while a node's text is being edited, else null.</summary>
        public BaseEdit ActiveEditor => m_editor;

        public event BeforeExpandEventHandler BeforeExpand;
        public event BeforeFocusNodeEventHandler BeforeFocusNode;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event CreateCustomNodeEventHandler CreateCustomNode;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler HiddenEditor;

        /// <summary>Adds a node under parentNode (or at the root); CreateCustomNode may supply the node object.</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            TreeListNodes owner = parentNode == null ? Nodes : parentNode.Nodes;
            var e = new CreateCustomNodeEventArgs(m_nextId++, owner, tag);
            CreateCustomNode?.Invoke(this, e);
            TreeListNode node = e.Node ?? new TreeListNode(e.NodeID, owner);
            object[] values = nodeData as object[] ?? new[] { nodeData };
            for (int i = 0; i < values.Length; i++) node[i] = values[i];
            node.Tag = tag;
            owner.Add(node);
            return node;
        }

        public void DeleteNode(TreeListNode node) => node?.owner?.Remove(node);

        public void RefreshNode(TreeListNode node) => node?.UpdateView();

        public void SetNodeIndex(TreeListNode node, int index) => node.owner.Move(node, index);

        public void MakeNodeVisible(TreeListNode node) => node?.ViewNode?.EnsureVisible();

        public TreeListHitInfo CalcHitInfo(Point point) => new TreeListHitInfo(GetNodeAt(point)?.Tag as TreeListNode);

        /// <summary>Finishes initialization: the window handle exists afterwards.</summary>
        public void ForceInitialize() { if (!IsHandleCreated) CreateHandle(); }

        public void CancelCurrentEdit()
        {
            if (m_editor != null) SelectedNode?.EndEdit(true);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            if (e.Node.Tag is TreeListNode node)
            {
                var args = new BeforeExpandEventArgs(node);
                BeforeExpand?.Invoke(this, args);
                // Children still loading: the node opens when they are added and it is expanded.
                if (!args.CanExpand || node.Nodes.Count == 0) e.Cancel = true;
            }
            base.OnBeforeExpand(e);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            if (e.Node?.Tag is TreeListNode node)
            {
                var args = new BeforeFocusNodeEventArgs(FocusedNode, node);
                BeforeFocusNode?.Invoke(this, args);
                if (!args.CanFocus) e.Cancel = true;
            }
            else if (e.Node != null)
            {
                e.Cancel = true;
            }
            base.OnBeforeSelect(e);
        }

        private TreeListNode m_lastFocused;

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            TreeListNode node = FocusedNode;
            var old = m_lastFocused;
            m_lastFocused = node;
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        /// <summary>A tree with nodes keeps one focused: the first root node that is added gets it.</summary>
        internal void OnNodeAdded(TreeListNode node)
        {
            if (SelectedNode == null && node.ParentNode == null && node.ViewNode?.TreeView == this) SelectedNode = node.ViewNode;
        }

        /// <summary>When the focused node goes, a sibling, else its parent, else the first root node gets the focus.</summary>
        internal void OnNodeRemoved(TreeListNode node, TreeListNodes owner)
        {
            if (m_lastFocused != node || SelectedNode != null) return;
            TreeListNode next = owner.FirstOrDefault(n => n.Visible) ?? owner.ParentNode ?? Nodes.FirstOrDefault(n => n.Visible);
            if (next?.ViewNode?.TreeView == this)
            {
                SelectedNode = next.ViewNode;
            }
            else
            {
                m_lastFocused = null;
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(node, null));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A right click focuses the node under the mouse, so that a popup menu acts on it.
            if (e.Button == MouseButtons.Right)
            {
                TreeNode n = GetNodeAt(e.Location);
                if (n != null && n.Tag is TreeListNode) SelectedNode = n;
            }
            base.OnMouseDown(e);
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            var args = new CancelEventArgs();
            if (!(e.Node.Tag is TreeListNode)) args.Cancel = true;
            else ShowingEditor?.Invoke(this, args);
            e.CancelEdit = args.Cancel;
            if (!args.Cancel) m_editor = new TextEdit();
            base.OnBeforeLabelEdit(e);
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            // The node keeps showing its own display text.
            e.CancelEdit = true;
            m_editor?.Dispose();
            m_editor = null;
            HiddenEditor?.Invoke(this, EventArgs.Empty);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        /// <summary>The collection that holds this node.</summary>
        protected internal TreeListNodes owner;

        internal TreeNode ViewNode;
        private TreeNode m_placeholder;
        private readonly List<object> m_values = new List<object>();
        private bool m_hasChildren;
        private bool m_visible = true;
        private int m_imageIndex = -1;
        private int m_selectImageIndex = -1;

        public TreeListNode(int id, TreeListNodes owner)
        {
            Id = id;
            this.owner = owner;
            Nodes = new TreeListNodes(null, this);
        }

        public int Id { get; }
        public object Tag { get; set; }
        public TreeListNodes Nodes { get; }
        public TreeListNode ParentNode => owner?.ParentNode;
        public XtraTreeList.TreeList TreeList => owner?.TreeList;

        public bool HasChildren
        {
            get => m_hasChildren || Nodes.Count > 0;
            set
            {
                m_hasChildren = value;
                Nodes.SyncView();
            }
        }

        public bool Expanded
        {
            get => ViewNode != null && ViewNode.IsExpanded;
            set
            {
                if (ViewNode == null) return;
                if (value) ViewNode.Expand();
                else ViewNode.Collapse();
            }
        }

        public bool Visible
        {
            get => m_visible;
            set
            {
                if (m_visible == value) return;
                m_visible = value;
                owner?.SyncView();
            }
        }

        public int ImageIndex { get => m_imageIndex; set { m_imageIndex = value; UpdateView(); } }
        public int SelectImageIndex { get => m_selectImageIndex; set { m_selectImageIndex = value; UpdateView(); } }

        /// <summary>The value of a column (given by its index), as set by AppendNode.</summary>
        public virtual object this[object columnID]
        {
            get
            {
                int i = columnID is int n ? n : 0;
                return i < m_values.Count ? m_values[i] : null;
            }
            set
            {
                int i = columnID is int n ? n : 0;
                while (m_values.Count <= i) m_values.Add(null);
                m_values[i] = value;
            }
        }

        public virtual string GetDisplayText(object columnID) => Convert.ToString(this[columnID]);

        internal void UpdateView()
        {
            if (ViewNode == null) return;
            string text = GetDisplayText(null);
            if (ViewNode.Text != text) ViewNode.Text = text;
            ViewNode.ImageIndex = m_imageIndex;
            ViewNode.SelectedImageIndex = m_selectImageIndex;
        }

        internal TreeNode GetOrCreateViewNode()
        {
            if (ViewNode == null)
            {
                ViewNode = new TreeNode { Tag = this };
                UpdateView();
                Nodes.SyncView();
            }
            return ViewNode;
        }

        /// <summary>The empty child that gives a node with children still to load its expand button.</summary>
        internal TreeNode Placeholder => m_placeholder ?? (m_placeholder = new TreeNode());
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> m_nodes = new List<TreeListNode>();
        private readonly XtraTreeList.TreeList m_treeList;

        internal TreeListNodes(XtraTreeList.TreeList treeList, TreeListNode parentNode)
        {
            m_treeList = treeList;
            ParentNode = parentNode;
        }

        public XtraTreeList.TreeList TreeList => m_treeList ?? ParentNode?.TreeList;
        public TreeListNode ParentNode { get; }
        public int Count => m_nodes.Count;
        public TreeListNode this[int index] => m_nodes[index];

        public int IndexOf(TreeListNode node) => m_nodes.IndexOf(node);

        public void RemoveAt(int index) => Remove(m_nodes[index]);

        public void Remove(TreeListNode node)
        {
            if (!m_nodes.Remove(node)) return;
            SyncView();
            node.ViewNode?.Remove();
            TreeList?.OnNodeRemoved(node, this);
        }

        public void Clear()
        {
            foreach (var node in m_nodes.ToList()) Remove(node);
        }

        internal void Add(TreeListNode node)
        {
            node.owner = this;
            m_nodes.Add(node);
            SyncView();
            TreeList?.OnNodeAdded(node);
        }

        internal void Move(TreeListNode node, int index)
        {
            m_nodes.Remove(node);
            m_nodes.Insert(Math.Max(0, Math.Min(index, m_nodes.Count)), node);
            SyncView();
        }

        /// <summary>Makes the TreeView's nodes at this level the visible nodes in order, or the placeholder when children are still to load.</summary>
        internal void SyncView()
        {
            if (TreeList == null) return;
            TreeNodeCollection view = ParentNode == null ? TreeList.ViewNodes : ParentNode.ViewNode?.Nodes;
            if (view == null) return;
            var desired = m_nodes.Where(n => n.Visible).Select(n => n.GetOrCreateViewNode()).ToList();
            if (m_nodes.Count == 0 && ParentNode != null && ParentNode.HasChildren) desired.Add(ParentNode.Placeholder);
            for (int i = 0; i < desired.Count; i++)
            {
                if (i < view.Count && view[i] == desired[i]) continue;
                if (desired[i].Parent != null || desired[i].TreeView != null) desired[i].Remove();
                view.Insert(i, desired[i]);
            }
            while (view.Count > desired.Count) view.RemoveAt(view.Count - 1);
        }

        public IEnumerator<TreeListNode> GetEnumerator() => m_nodes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);

        public virtual bool NeedsVisitChildren(TreeListNode node) => true;
    }
}
