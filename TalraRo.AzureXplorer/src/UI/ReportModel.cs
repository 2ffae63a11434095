/*
 * Keeps the blob items listed for a container, the order they are sorted in, and one cached list
 * view item keyed by its row index. Sort reorders Result in place and stores the order, so the
 * parameterless Sort can apply it again.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.UI
{
    internal class ReportModel
    {
        #region Properties

        public List<IBlobItem> Result { get; private set; }

        public Container Container { get; private set; }

        public SortType SortType { get; private set; }

        /// <summary>
        /// Holds at most one row. A key of -1 marks the cache as empty, since no row has a negative
        /// index.
        /// </summary>
        public KeyValuePair<int, ListViewItem> CachedItem { get; private set; }

        #endregion

        #region Constructors

        public ReportModel(Container container)
        {
            Container = container;
            SortType = SortType.SizeDescending;
            ClearCachedItem();
            Result = new List<IBlobItem>();
        }

        #endregion

        #region Sort methods

        public void Sort(SortType sortType)
        {
            SortType = sortType;
            Result.Sort(new BlobItemComparer(sortType));
        }

        public void Sort()
        {
            Sort(SortType);
        }

        #endregion

        #region Cache methods

        public void ClearCachedItem()
        {
            CachedItem = new KeyValuePair<int, ListViewItem>(-1, default(ListViewItem));
        }

        public ListViewItem GetCachedItem(int index)
        {
            // Returns null unless the index matches the cached one. For example, after
            // SetCachedItem(5, item), index 5 gives item and index 4 gives null.
            return CachedItem.Key != index ? null : CachedItem.Value;
        }

        public void SetCachedItem(int index, ListViewItem item)
        {
            CachedItem = new KeyValuePair<int, ListViewItem>(index, item);
        }

        #endregion
    }
}
