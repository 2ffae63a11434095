using System.ComponentModel;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.UI
{
    /// <summary>
    /// Holds the search results in a BindingList. Add, Get and GetCount all lock on the model
    /// instance, so results can be added and read from different threads. Add raises ListChanged
    /// while still holding that lock.
    /// </summary>
    class SearchModel
    {
        public BindingList<ICloudItem> Result
        {
            get;
            private set;
        }

        public SearchModel()
        {
            Result = new BindingList<ICloudItem>();
        }

        public void Add(ICloudItem item)
        {
            lock (this)
            {
                Result.Add(item);
            }
        }

        public ICloudItem Get(int index)
        {
            lock (this)
            {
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
    }
}
