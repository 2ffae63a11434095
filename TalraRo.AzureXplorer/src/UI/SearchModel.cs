/*
 * Collects blob search results in a bindable list. Adding, reading and counting go through a lock
 * on the model, so they can come from different threads. A separate one-slot cache pairs a single
 * ListViewItem with its result index.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.BlobService;
using System.ComponentModel;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer.UI
{
    internal class SearchModel
    {
        public Container Container { get; private set; }
        public BindingList<IBlobItem> Result { get; private set; }
        public KeyValuePair<int, ListViewItem> CachedItem { get; private set; }

        public SearchModel(Container container)
        {
            Container = container;
            // Key -1 matches no valid index, so GetCachedItem returns null until SetCachedItem is
            // called.
            ClearCachedItem();
            Result = new BindingList<IBlobItem>();
        }

        public void Add(IBlobItem item)
        {
            // Add, Get and GetCount all lock on this instance; code that reads Result directly is
            // outside that lock.
            lock (this)
            {
                Result.Add(item);
            }
        }

        public IBlobItem Get(int index)
        {
            lock (this)
            {
                // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list.
                return Result[index];
            }
        }

        public int GetCount()
        {
            lock (this)
            {
                return Result.Count;
            }
        }

        public void ClearCachedItem()
        {
            CachedItem = new KeyValuePair<int, ListViewItem>(-1, null);
        }

        public ListViewItem GetCachedItem(int index)
        {
            // Only an exact index hit returns the item. For example, with index 5 cached, asking
            // for 6 returns null.
            if (CachedItem.Key != index)
            {
                return null;
            }

            return CachedItem.Value;
        }

        public void SetCachedItem(int index, ListViewItem item)
        {
            // Overwrites the previous entry; only one item is cached at a time, and the cache is
            // not locked.
            CachedItem = new KeyValuePair<int, ListViewItem>(index, item);
        }
    }
}
