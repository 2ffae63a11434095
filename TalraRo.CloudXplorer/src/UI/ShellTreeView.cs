/*
 * TreeView that looks and behaves like the Explorer navigation pane. It applies the explorer theme
 * and shows a hand cursor over labels and icons. HiddenTreeNode entries are neither drawn nor
 * selectable, and keyboard navigation steps past them. Nodes are marked through native TVM_SETITEM
 * state bits: one node at a time can carry the cut look, and a separate hover node carries the
 * highlight. SetNodeState is the single path for both marks. Native setup needs the window handle,
 * so it runs in OnHandleCreated.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI
{
    internal class ShellTreeView : TreeView
    {
        /// <summary>
        /// State bit for the highlight look, applied through SetNodeState by HighlightNode.
        /// </summary>
        private const int TVIS_HIGHLIGHTED = 0x0008;
        private const int TVM_SETITEM = 0x110D;

        /// <summary>
        /// Message id registered at handle creation; it stays zero until then, so WndProc cannot
        /// match it earlier.
        /// </summary>
        private int DI_GETDRAGIMAGE;

        /// <summary>
        /// Only one node keeps the cut look; CutNode replaces this reference without clearing the
        /// previous node's bit.
        /// </summary>
        private TreeNode currentCutNode;
        /// <summary>
        /// Recorded in OnKeyDown because TreeViewCancelEventArgs carries no key, yet OnBeforeSelect
        /// needs the direction.
        /// </summary>
        private Keys lastPressedKey;

        /// <summary>
        /// Node currently highlighted by SetHoverNode, or null when none is.
        /// </summary>
        private TreeNode HoverNode { get; set; }

        public ShellTreeView()
        {
            HotTracking = true;
            FullRowSelect = true;
            // OwnerDrawAll routes every node through OnDrawNode, which is how hidden nodes get
            // skipped.
            DrawMode = TreeViewDrawMode.OwnerDrawAll;
        }

        #region Events
        protected override void OnMouseMove(MouseEventArgs e)
        {
            var info = HitTest(new Point(e.X, e.Y));

            // Only icon and label hits get the hand; indent, plus/minus and empty row space keep
            // the arrow.
            if (info.Location.HasFlag(TreeViewHitTestLocations.Image) ||
                info.Location.HasFlag(TreeViewHitTestLocations.Label))
            {
                Cursor = Cursors.Hand;
            }
            else
            {
                Cursor = Cursors.Default;
            }

            base.OnMouseMove(e);
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // Returning before setting DrawDefault leaves the node's row unpainted.
            if (e.Node is HiddenTreeNode)
            {
                return;
            }

            base.OnDrawNode(e);
            // All other nodes are drawn by the native control.
            e.DrawDefault = true;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            //
            // make the treeview fast
            //
            const int attributeValue = 0x04 | 0x08 | 0x20 | 0x40;
            // wParam is the mask and lParam the values, so passing the same number switches
            // exactly those extended styles on. The same handle is then used to register the shell
            // drag-image message and apply the explorer theme.
            NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.TVM_SETEXTENDEDSTYLE, attributeValue, new IntPtr(attributeValue));

            //
            // Register the shell message that requests a drag image.
            //
            DI_GETDRAGIMAGE = (int)NativeMethods.RegisterWindowMessage("shellgetdragimage");

            //
            // Make the treeview show the explorer theme.
            //
            NativeMethods.SetWindowTheme(new HandleRef(this, Handle), "explorer", null);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Runs before the native control moves the selection for this key, so OnBeforeSelect
            // sees the key that caused the move.
            lastPressedKey = e.KeyCode;
            base.OnKeyDown(e);
        }
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            if (e.Node is HiddenTreeNode)
            {
                // Hidden nodes can never become selected, whatever the action.
                e.Cancel = true;

                // Skip over the hidden node so that treeview navigation with the keyboard works nicely.
                if (e.Action == TreeViewAction.ByKeyboard)
                {
                    Nodes.IndexOf(e.Node);
                    switch (lastPressedKey)
                    {
                        case Keys.PageUp:
                        case Keys.Home:
                        case Keys.Up:
                            // Find an open node above us
                            var node = e.Node;

                            // Each step moves to the previous sibling and stops at the first node
                            // that is not hidden; running off the start leaves null.
                            while (node != null)
                            {
                                node = node.PrevNode;
                                if (!(node is HiddenTreeNode))
                                    break;
                            }

                            // If we couldn't find one, find one below.
                            if (node == null)
                            {
                                // Fallback for a hidden node with no visible sibling above it.
                                node = e.Node;
                                while (node != null)
                                {
                                    node = node.NextNode;
                                    if (!(node is HiddenTreeNode))
                                        break;
                                }
                            }

                            // No visible sibling in either direction, so the selection stays where
                            // it was.
                            if (node == null || node is HiddenTreeNode)
                                break;

                            // Go to the last node at this level
                            while (node.IsExpanded && node.Nodes.Count > 0)
                                node = node.Nodes[node.Nodes.Count - 1];

                            SelectedNode = node;
                            break;
                        case Keys.PageDown:
                        case Keys.End:
                        case Keys.Down:
                            // Find an open node below us
                            var node2 = e.Node;

                            // Same scan as the Up case but forward, with no descent into children.
                            while (node2 != null)
                            {
                                node2 = node2.NextNode;
                                if (!(node2 is HiddenTreeNode))
                                    break;
                            }

                            // If we did not find one, find one above
                            if (node2 == null)
                            {
                                node2 = e.Node;
                                while (node2 != null)
                                {
                                    node2 = node2.PrevNode;
                                    if (!(node2 is HiddenTreeNode))
                                        break;
                                }

                            }

                            // Only siblings are scanned, so a hidden node's children are never
                            // candidates.
                            if (!(node2 is HiddenTreeNode))
                                SelectedNode = node2;
                            break;
                    }
                }
            }
            base.OnBeforeSelect(e);
        }

        #endregion

        #region Public Methods
        public void HighlightNode(TreeNode node, bool highlight)
        {
            // A node removed from the tree is skipped, since its state can only be changed through
            // a tree handle.
            if (node.TreeView != null)
            {
                // The argument is inverted because SetNodeState takes a clear flag; highlight true
                // sets the bit, false clears it.
                SetNodeState(node, TVIS_HIGHLIGHTED, !highlight);
            }
        }

        public void ClearCutNodes()
        {
            if (currentCutNode != null)
            {
                // If the node has left the tree, only the reference is dropped.
                if (currentCutNode.TreeView != null)
                {
                    SetNodeState(currentCutNode, NativeMethods.TVIS_CUT, true);
                }
                currentCutNode = null;
            }
        }

        public void CutNode(TreeNode node)
        {
            // Sets the cut bit on the node and makes it the one ClearCutNodes will later clear.
            SetNodeState(node, NativeMethods.TVIS_CUT, false);
            currentCutNode = node;
        }

        public void SetHoverNode(TreeNode node)
        {
            // Repeating the current node is a no-op; null clears the highlight without setting a
            // new one.
            if (node != HoverNode)
            {
                if (HoverNode != null)
                {
                    HighlightNode(HoverNode, false);
                }
                HoverNode = node;
                if (node != null)
                {
                    HighlightNode(node, true);
                }
            }
        }

        /// <summary>
        /// stateMask limits the change to the given bit, so other state on the item is kept. For
        /// example, CutNode passes TVIS_CUT with clear false, so state equals TVIS_CUT and only
        /// that bit is set.
        /// </summary>
        protected void SetNodeState(TreeNode node, int state, bool clear)
        {
            NativeMethods.TVITEM tvItem = new NativeMethods.TVITEM();
            tvItem.mask = NativeMethods.TVIF_STATE;
            tvItem.hItem = node.Handle;
            tvItem.stateMask = state;
            tvItem.state = clear ? 0 : state;
            NativeMethods.SendMessageTVITEM(new HandleRef(this, Handle), TVM_SETITEM, IntPtr.Zero, ref tvItem);
        }
        #endregion

        /// <summary>
        /// Handle of the label edit box, or zero when no label is being edited.
        /// </summary>
        private HandleRef GetEditControl()
        {
            return new HandleRef(this, NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.TVM_GETEDITCONTROL, 0, IntPtr.Zero));
        }

        #region ProcessCmdKey
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var c = GetEditControl();
            // While a label is being edited, returning false stops the tree from treating keys as
            // commands, so they reach the edit box.
            if (c.Handle != IntPtr.Zero && NativeMethods.IsWindowVisible(c))
            {
                return false;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region WndProc
        //
        // On Windows Vista and later the shell asks for a drag image; answering zero
        // accepts the default drag image.
        //
        protected override void WndProc(ref Message m)
        {
            // The id comes from RegisterWindowMessage, so it matches the value the shell sends for
            // the same name.
            if (m.Msg == DI_GETDRAGIMAGE && OSVersionHelper.IsWindowsVistaOrLater)
            {
                // No custom image was specified as drag image so returning zero indicates
                // that we accept the default image instead.
                m.Result = IntPtr.Zero;
            }
            else if (m.Msg == NativeMethods.WM_SETCURSOR && this.Cursor == Cursors.Hand)
            {
                //
                // Explorer default hand cursor
                //
                NativeMethods.SetCursor(NativeMethods.LoadCursor(IntPtr.Zero, NativeMethods.IDC_HAND));
                // Handled here without calling base, so the default handling cannot replace the
                // hand cursor just set.
                m.Result = IntPtr.Zero;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        #endregion

    }
}
