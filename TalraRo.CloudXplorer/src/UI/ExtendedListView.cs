/*
 * A ListView that stores one cached item with its index for callers, draws sort arrows in column
 * headers, reads selected indices from the native control, and on handle creation turns on double
 * buffering, the explorer theme and hidden focus rectangles. Cache and ClearCache only store the
 * pair, so callers decide what it means. SetSortIcon and GetSelectedIndices send messages to the
 * window handle, and reading Handle creates the handle if it does not yet exist.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI {
    internal class ExtendedListView : ListView {
        /// <summary>
        /// This mask makes HDM_GETITEM and HDM_SETITEM read and write only the fmt field of the
        /// column struct.
        /// </summary>
        private const int HDI_FORMAT = 0x0004;
        private const int UIS_SET = 1;
        private const int UISF_HIDEFOCUS = 1;

        /// <summary>
        /// A value of -1 means nothing is cached; the constructor and ClearCache both set it.
        /// </summary>
        public int CacheIndex { get; private set; }

        public ListViewItem CacheItem { get; private set; }

        public ExtendedListView() {
            this.CacheIndex = -1;
        }

        protected override bool ShowFocusCues {
            get { return false; }
        }

        public void Cache(ListViewItem item, int index) {
            this.CacheIndex = index;
            this.CacheItem = item;
        }

        public void ClearCache() {
            this.Cache(null, -1);
        }

        public void SetSortIcon(int index, SortOrder order) {
            // Sort arrows belong to the header control, so the format messages below go to its
            // handle rather than to the list.
            var columnHeader = NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeMethods.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
            // Every column is visited so that an arrow left on a previously sorted column is
            // cleared.
            for (var i = 0; i <= this.Columns.Count - 1; i++) {
                var columnPtr = new IntPtr(i);
                NativeMethods.LVCOLUMN lvColumn = default(NativeMethods.LVCOLUMN);
                lvColumn.mask = HDI_FORMAT;
                // The current fmt is read first so that only the sort bits change and other format
                // flags are kept.
                NativeMethods.SendMessageLVCOLUMN(new HandleRef(this, columnHeader), NativeMethods.HDM_GETITEM, columnPtr, ref lvColumn);
                // For example, with index 2 and Descending, column 2 gets SORTDOWN with SORTUP
                // cleared, while columns 0, 1 and 3 lose both bits; None clears both bits on every
                // column.
                if (order != SortOrder.None && i == index) {
                    switch (order) {
                        case SortOrder.Ascending:
                            lvColumn.fmt &= ~NativeMethods.HDF_SORTDOWN;
                            lvColumn.fmt |= NativeMethods.HDF_SORTUP;
                            break;
                        case SortOrder.Descending:
                            lvColumn.fmt &= ~NativeMethods.HDF_SORTUP;
                            lvColumn.fmt |= NativeMethods.HDF_SORTDOWN;
                            break;
                    }
                } else {
                    lvColumn.fmt &= ~(NativeMethods.HDF_SORTDOWN | NativeMethods.HDF_SORTUP);
                }

                NativeMethods.SendMessageLVCOLUMN(new HandleRef(this, columnHeader), NativeMethods.HDM_SETITEM, columnPtr, ref lvColumn);
            }
        }

        /// <summary>
        /// Starts the search at -1, which means from the first item, then continues after each
        /// found index until -1 comes back; with rows 1 and 4 selected the result is [1, 4], and
        /// with nothing selected it is an empty array.
        /// </summary>
        public int[] GetSelectedIndices() {
            var indexes = new List<int>();
            var nextIndex = -1;
            while (true) {
                var index = (int) NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeMethods.LVM_GETNEXTITEM, new IntPtr(nextIndex), new IntPtr(NativeMethods.LVNI_SELECTED));
                if (index < 0) {
                    break;
                }

                indexes.Add(index);
                nextIndex = index;
            }

            return indexes.ToArray();
        }

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeMethods.LVM_SETEXTENDEDLISTVIEWSTYLE, new IntPtr(NativeMethods.LVS_EX_DOUBLEBUFFER), new IntPtr(NativeMethods.LVS_EX_DOUBLEBUFFER));
            NativeMethods.SetWindowTheme(new HandleRef(this, this.Handle), "explorer", null);
            // wParam packs UISF_HIDEFOCUS into the high word and UIS_SET into the low word: (1 <<
            // 16) | 1 = 0x10001.
            NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeMethods.WM_CHANGEUISTATE, new IntPtr((UISF_HIDEFOCUS << 16) | UIS_SET), IntPtr.Zero);
        }
    }
}
