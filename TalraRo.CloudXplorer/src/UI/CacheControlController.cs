/*
 * Owns the cache-control list model and removes several of its rows in one step.
 */
using System.Collections.Generic;
using System.Linq;


namespace TalraRo.CloudXplorer.UI
{
    class CacheControlController
    {
        public CacheControlModel Model { get; private set; }

        public CacheControlController(Dictionary<string, string> cacheControl)
        {
            Model = new CacheControlModel(cacheControl);
        }

        public void Remove(IEnumerable<int> idxs)
        {
            Model.CacheControl.RaiseListChangedEvents = false;
            try
            {
                // Removing from the highest index down keeps the remaining indexes valid. For 1
                // and 3, removing 3 first leaves 1 on the same row. Events are muted during the
                // loop and a single Reset follows.
                foreach (int idx in idxs.OrderByDescending(x => x))
                {
                    Model.CacheControl.RemoveAt(idx);
                }
            }
            finally
            {
                Model.CacheControl.RaiseListChangedEvents = true;
                Model.CacheControl.ResetBindings();
            }
        }
    }
}
