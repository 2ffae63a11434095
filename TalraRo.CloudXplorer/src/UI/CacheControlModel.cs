/*
 * Turns a dictionary of cache-control entries into a BindingList of key/value items, in the
 * dictionary's enumeration order. A null dictionary gives an empty list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace TalraRo.CloudXplorer.UI
{
    class CacheControlModel
    {
        public BindingList<CacheControlKeyValue> CacheControl { get; private set; }

        public CacheControlModel(Dictionary<string, string> cacheControls)
        {
            CacheControl = new BindingList<CacheControlKeyValue>(
                (cacheControls ?? new Dictionary<string, string>())
                    .Select(kvp => new CacheControlKeyValue { Key = kvp.Key, Value = kvp.Value })
                    .ToList());
        }
    }
}
