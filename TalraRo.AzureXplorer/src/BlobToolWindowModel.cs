/*
 * Holds the state behind a blob browsing view: the container being shown, the sort type, the
 * current directory, the listed items, a history journal, and a single cached list view item keyed
 * by its row index.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer {
	internal class BlobToolWindowModel {
		public Container Container { get; private set; }
		public SortType SortType { get; set; }
		public object CurrentDirectory { get; set; }
		public List<IBlobItem> CurrentItems { get; private set; }
		public HistoryJournal HistoryJournal { get; private set; }

		public KeyValuePair<int, ListViewItem> CachedItem { get; private set; }

		public BlobToolWindowModel(Container container) {
			this.Container = container;
			// Puts the cache in its empty state before first use.
			this.ClearCachedItem();
			this.CurrentItems = new List<IBlobItem>();
			HistoryJournal = new HistoryJournal();
		}

		/// <summary>
		/// Appends to CurrentItems without clearing it first, and ignores a null sequence.
		/// </summary>
		public void SetCurrentItems(IEnumerable<IBlobItem> items) {
			if (items != null) {
				this.CurrentItems.AddRange(items);
			}
		}

		public void ClearCachedItem() {
			// Index -1 marks the slot as empty, because no row index is below zero.
			this.CachedItem = new KeyValuePair<int, ListViewItem>(-1, null);
		}

		/// <summary>
		/// Returns the item only for the exact index last stored. Example: after SetCachedItem(3,
		/// item), GetCachedItem(3) returns item and GetCachedItem(4) returns null.
		/// </summary>
		public ListViewItem GetCachedItem(int index) {
			if (this.CachedItem.Key != index) {
				return null;
			}

			return this.CachedItem.Value;
		}

		public void SetCachedItem(int index, ListViewItem item) {
			this.CachedItem = new KeyValuePair<int, ListViewItem>(index, item);
		}
	}
}
