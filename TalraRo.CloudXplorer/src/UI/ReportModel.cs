/*
 * Holds the report results, the account's containers and the current sort state. Sort reorders
 * Result in place with a ListItemComparer and records the column and direction so the
 * parameterless overload can reapply them.
 */
using System.Collections.Generic;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI
{
    class ReportModel
    {
        #region Properties

        public List<ICloudItem> Result { get; private set; }
        public List<ICloudItem> Containers { get; private set; }        

        public int SortIndex { get; private set; }

        public bool SortDescending { get; private set; }

        #endregion

        #region Constructors
        
        public ReportModel()
        {
            // Defaults to column 1, descending, which ReportForm shows as the initial sort icon.
            SortDescending = true;
            SortIndex = 1;
            Result = new List<ICloudItem>();
            Containers = new List<ICloudItem>();
        }

        #endregion

        #region Methods

        public void Sort(int newSortIndex, bool newSortDescending)
        {
            SortIndex = newSortIndex;
            SortDescending = newSortDescending;
            // Result is sorted in place, so a caller showing it must refresh any cached rows
            // afterwards.
            Result.Sort(new ListItemComparer(newSortIndex, newSortDescending, true));
        }
        
        public void Sort()
        {
            Sort(SortIndex, SortDescending);
        }

        #endregion
    }
}
