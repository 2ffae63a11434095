/*
 * Extension methods that drive WinForms ListView and TreeView controls by sending window messages
 * through the NativeMethods wrappers, for states the managed API does not expose: selection of all
 * items, cut and drop-highlight marks, header sort arrows, label edit cancel and item deletion.
 * SetItemState and SetNodeState carry most of the work; the other list and tree helpers call them
 * with one state flag and a clear flag. Every handle is wrapped in a HandleRef with the control as
 * owner, which keeps the control from being collected during the native call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Helpers
{
    internal static class NativeHelper
    {
        private const Int32 HdiFormat = 0x0004;
        private const Int32 HdmGetItem = 0x120B;
        private const Int32 HdmSetItem = 0x120C;
        private const Int32 HdfSortDown = 0x0200;
        private const Int32 HdfSortUp = 0x0400;
        private const Int32 TvmSetItem = 0x110D;

        public static void SetEditControlSelection(HandleRef hwnd, Int32 selBegin, Int32 selEnd)
        {
            NativeMethods.SendMessage(hwnd, NativeMethods.EM_SETSEL, (IntPtr)selBegin, (IntPtr)selEnd);
        }

        /// <summary>
        /// stateMask limits the change to the given bit, and state is 0 to clear it or the bit to
        /// set it; a null item sends index -1, which applies the change to every item.
        /// </summary>
        public static void SetItemState(this ListView view, ListViewItem item, Int32 state, bool clear)
        {
            var lvi = new NativeMethods.LVITEM
                      {
                          mask = NativeMethods.Lvif.State,
                          stateMask = state,
                          state = clear ? 0 : state
                      };
            NativeMethods.SendMessageLVITEM(new HandleRef(view, view.Handle), NativeMethods.LvmSetitemstate, (IntPtr)(item == null ? -1 : item.Index), ref lvi);
        }

        public static IntPtr GetHeaderControl(this ListView view)
        {
            return NativeMethods.SendMessage(new HandleRef(view, view.Handle), NativeMethods.LmvGetheader, IntPtr.Zero, IntPtr.Zero);
        }

        public static HandleRef GetEditControl(this ListView view)
        {
            return new HandleRef(view, NativeMethods.SendMessage(new HandleRef(view, view.Handle), NativeMethods.LvmGeteditcontrol, 0, IntPtr.Zero));
        }

        public static void SelectAll(this ListView view)
        {
            // Null item plus the selected flag selects every item in one message.
            SetItemState(view, null, NativeMethods.LvisSelected, false);
        }

        /// <summary>
        /// Reads each column's header format first so other format bits survive, then sets only the
        /// sort arrow bits.
        /// </summary>
        public static void SetSortIcon(this ListView view, Int32 index, SortOrder sortOrder)
        {
            IntPtr hwndHeader = GetHeaderControl(view);
            for (int columnIndex = 0; columnIndex <= view.Columns.Count - 1; columnIndex++)
            {
                IntPtr columnPtr = new IntPtr(columnIndex);
                // Get the current column
                var lvColumn = new NativeMethods.LVCOLUMN {mask = HdiFormat};
                NativeMethods.SendMessageLVCOLUMN(new HandleRef(view, hwndHeader), HdmGetItem, columnPtr, ref lvColumn);
                // Check if this is the column, clicked by user
                if (sortOrder != SortOrder.None && columnIndex == index)
                {
                    // Adjust sorting mode
                    switch (sortOrder)
                    {
                        case SortOrder.Ascending:
                            lvColumn.fmt &= ~HdfSortDown;
                            lvColumn.fmt |= HdfSortUp;
                            break;
                        case SortOrder.Descending:
                            lvColumn.fmt &= ~HdfSortUp;
                            lvColumn.fmt |= HdfSortDown;
                            break;
                    }
                }
                else
                {
                    lvColumn.fmt &= ~(HdfSortUp | HdfSortDown);
                }
                NativeMethods.SendMessageLVCOLUMN(new HandleRef(view, hwndHeader), HdmSetItem, columnPtr, ref lvColumn);
            }
        }

        public static void HighlightItem(this ListView view, ListViewItem item, bool highlight)
        {
            // highlight is inverted into the clear flag: true sets the drop-highlight state, false
            // removes it.
            SetItemState(view, item, NativeMethods.LvisDropHilited, !highlight);
        }

        public static void CancelEdit(this ListView view)
        {
            NativeMethods.SendMessage(new HandleRef(view, view.Handle), NativeMethods.LvmCanceleditlabel, IntPtr.Zero, IntPtr.Zero);
        }

        public static void DeleteItem(this ListView view, Int32 index)
        {
            // Removes the native item by index directly through the window message.
            NativeMethods.SendMessage(new HandleRef(view, view.Handle), NativeMethods.LvmDeleteitem, index, IntPtr.Zero);
        }

        public static void CutItem(this ListView view, ListViewItem item)
        {
            SetItemState(view, item, NativeMethods.LvisCut, false);
        }

        public static void ClearCutItems(this ListView view)
        {            
            // Null item with clear removes the cut mark from every item.
            SetItemState(view, null, NativeMethods.LvisCut, true);
        }

        /// <summary>
        /// Unlike the list version there is no all-items form; node must not be null, as its Handle
        /// is read.
        /// </summary>
        public static void SetNodeState(this TreeView view, TreeNode node, Int32 state, bool clear)
        {
            var tvitem = new NativeMethods.TVITEM
                         {
                             mask = NativeMethods.TvifState,
                             hItem = node.Handle,
                             stateMask = state,
                             state = clear ? 0 : state
                         };
            NativeMethods.SendMessageTVITEM(new HandleRef(view, view.Handle), TvmSetItem, IntPtr.Zero, ref tvitem);
        }

        public static void CutNode(this TreeView view, TreeNode node)
        {
            SetNodeState(view, node, NativeMethods.TvisCut, false);
        }

        public static void HighlightNode(this TreeView view, TreeNode node, bool highlight)
        {
            SetNodeState(view, node, NativeMethods.TvisDropHilited, !highlight);
        }

        public static void ClearCutNode(this TreeView view, TreeNode node)
        {
            SetNodeState(view, node, NativeMethods.TvisCut, true);
        }
    }
}
