/*
 * Extends the list view with native list-view calls that set or clear item states (drop highlight,
 * cut, selected), delete items and find the label edit box. When the list has no items, it paints
 * a centered loading, empty or error message instead of the normal background. It temporarily
 * switches to user painting for each paint message on an empty list so that this message drawing
 * takes effect. It also answers the registered "shellgetdragimage" window message with zero on
 * Vista or later.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI
{
    class ShellListView : ExtendedListView
    {
        /// <summary>
        /// This message id is registered when the handle is created, and until then it stays 0.
        /// </summary>
        int DI_GETDRAGIMAGE;

        public bool IsLoading
        {
            get;
            set;
        }

        public string ErrorMessage
        {
            get;
            set;
        }

        public ListViewItem HoverItem
        {
            get;
            private set;
        }

        public Icon ErrorIcon
        {
            get;
            private set;
        }

        public ShellListView()
        {
            // The error icon is loaded from an embedded resource at the system icon size.
            // Empty-list painting uses its width for margins, so it must exist while the control
            // is shown.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalraRo.CloudXplorer.UI.Images.error.ico"))
            {
                ErrorIcon = new Icon(stream, SystemInformation.IconSize);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && ErrorIcon != null)
            {
                ErrorIcon.Dispose();
                ErrorIcon = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Moves the drop highlight from the previous hover item to the new one. Passing the same
        /// item again changes nothing, and passing null only removes the highlight.
        /// </summary>
        public void SetHoverItem(ListViewItem item)
        {
            if (!ReferenceEquals(item, HoverItem))
            {
                if (HoverItem != null)
                {
                    HighlightItem(HoverItem, false);
                }

                HoverItem = item;
                if (item != null)
                {
                    HighlightItem(item, true);
                }
            }
        }

        public void HighlightItem(ListViewItem item, bool highlight)
        {
            // Highlighting means setting the state bit, so highlight=true maps to clear=false.
            SetItemState(item, NativeMethods.LVIS_DROPHILITED, !highlight);
        }

        public void ClearCutItems()
        {
            // Index -1 makes LVM_SETITEMSTATE act on every item, so this removes the cut state
            // from all rows at once, just as SelectAllItems sets selection on all rows.
            SetItemState((ListViewItem)null, NativeMethods.LVIS_CUT, true);
        }

        public HandleRef GetEditControl()
        {
            return new HandleRef(this, NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.LVM_GETEDITCONTROL, 0, IntPtr.Zero));
        }

        public void DeleteItem(int index)
        {
            NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.LVM_DELETEITEM, index, IntPtr.Zero);
        }

        public void DeleteAllItems()
        {
            NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.LVM_DELETEALLITEMS, 0, IntPtr.Zero);
        }

        public void UncutItem(int index)
        {
            SetItemState(index, NativeMethods.LVIS_CUT, true);
        }

        public void CutItem(int index)
        {
            SetItemState(index, NativeMethods.LVIS_CUT, false);
        }

        public void CutItem(ListViewItem item)
        {
            SetItemState(item, NativeMethods.LVIS_CUT, false);
        }

        public void SelectAllItems()
        {
            SetItemState((ListViewItem)null, NativeMethods.LVIS_SELECTED, false);
        }

        /// <summary>
        /// While the label edit box is visible, command-key processing is skipped so that shortcut
        /// keys reach the edit box.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var editControl = GetEditControl();
            if (editControl.Handle != IntPtr.Zero && NativeMethods.IsWindowVisible(editControl))
            {
                return false;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The state mask limits the change to the given bit, and the state is set to the bit or to
        /// 0 depending on clear. Other state bits of the item are left as they are.
        /// </summary>
        protected void SetItemState(int index, int state, bool clear)
        {
            var lvitem = new NativeMethods.LVITEM
                {
                    mask = NativeMethods.LVIF_STATE,
                    stateMask = state,
                    state = clear ? 0 : state,
                };

            NativeMethods.SendMessageLVITEM(new HandleRef(this, this.Handle), NativeMethods.LVM_SETITEMSTATE, new IntPtr(index), ref lvitem);
        }

        protected void SetItemState(ListViewItem item, int state, bool clear)
        {
            var lvitem = new NativeMethods.LVITEM
            {
                mask = NativeMethods.LVIF_STATE,
                stateMask = state,
                state = clear ? 0 : state,
            };

            NativeMethods.SendMessageLVITEM(new HandleRef(this, this.Handle), NativeMethods.LVM_SETITEMSTATE, new IntPtr(item == null ? -1 : item.Index), ref lvitem);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            DI_GETDRAGIMAGE = (int)NativeMethods.RegisterWindowMessage("shellgetdragimage");
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (this.Items.Count == 0)
            {
                var rect = this.ClientRectangle;

                using (var brush = new SolidBrush(this.BackColor))
                {
                    e.Graphics.FillRectangle(brush, this.ClientRectangle);
                }

                var si = new NativeMethods.SCROLLINFO();
                si.cbSize = (uint)Marshal.SizeOf(si);
                si.fMask = NativeMethods.SIF_POS | NativeMethods.SIF_RANGE;
                if (NativeMethods.GetScrollInfo(new HandleRef(this, Handle), NativeMethods.SB_HORZ, ref si))
                {
                    // The message is laid out across the whole scrollable width, shifted by the
                    // scroll position, so it moves with horizontal scrolling.
                    rect = new Rectangle(-si.nPos, rect.Top, Math.Max(si.nMax - si.nMin, rect.Width), rect.Height);
                }

                // Both sides are narrowed by twice the icon width, which leaves room for the error
                // icon. For example, with a 400-pixel rectangle and a 32-pixel icon, text may span
                // 272 pixels starting at x=64.
                rect.Inflate(-2 * ErrorIcon.Width, 0);

                var message = ErrorMessage ?? (IsLoading ? Resources.Loading : Resources.Empty);

                var size = e.Graphics.MeasureString(message, Font, rect.Width, StringFormat.GenericDefault);
                // The text is centered in the narrowed rectangle at a fixed top of 40. Continuing
                // the example with 100-pixel text, its left edge is 64+136-50=150.
                rect = new Rectangle((int)(rect.Left + rect.Width / 2 - size.Width / 2), 40, 1 + (int)size.Width, 1 + (int)size.Height);

                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    // The icon sits 8 pixels left of the text and is raised by a quarter of its
                    // height relative to the text top.
                    e.Graphics.DrawIcon(ErrorIcon, rect.Left - ErrorIcon.Width - 8, 40 - (ErrorIcon.Height / 4));
                }

                e.Graphics.DrawString(message, Font, SystemBrushes.ControlText, rect, StringFormat.GenericDefault);
            }
            else
            {
                base.OnPaintBackground(e);
            }
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case NativeMethods.WM_PAINT:
                    // With UserPaint on, WinForms routes this paint through OnPaintBackground,
                    // where the message is drawn. The finally block turns UserPaint off again, so
                    // lists that have items keep their native drawing.
                    if (Items.Count == 0 && !DesignMode)
                    {
                        this.SetStyle(ControlStyles.UserPaint, true);
                    }

                    try
                    {
                        base.WndProc(ref m);
                    }
                    finally
                    {
                        if (Items.Count == 0 && !DesignMode)
                        {
                            this.SetStyle(ControlStyles.UserPaint, false);
                        }
                    }
                    break;

                default:
                    if (m.Msg == DI_GETDRAGIMAGE && OSVersionHelper.IsWindowsVistaOrLater)
                    {
                        m.Result = IntPtr.Zero;
                        return;
                    }

                    base.WndProc(ref m);
                    break;
            }
        }
    }
}
