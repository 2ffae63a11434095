using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TalraRo.CloudXplorer.UI
{
    class ContentTypesController
    {
        public ContentTypesModel Model { get; private set; }

        public ContentTypesController(Dictionary<string, string> contentTypes)
        {
            Model = new ContentTypesModel(contentTypes);
        }

        public void Remove(IEnumerable<int> idxs)
        {
            foreach (int idx in idxs.OrderByDescending(x => x))
            {
                Model.Items.RemoveAt(idx);
            }
        }
    }

    class ContentTypesModel
    {
        /// <summary>
        /// The rows the dialog edits: Key is the extension, Value the content type.
        /// </summary>
        public BindingList<CacheControlKeyValue> Items { get; private set; }

        /// <summary>
        /// The rows as ContentTypeManager.Assign takes them.
        /// </summary>
        public IEnumerable<Tuple<string, string>> ContentTypes
        {
            get { return Items.Select(x => Tuple.Create(x.Key, x.Value)).ToList(); }
        }

        public ContentTypesModel(Dictionary<string, string> contentTypes)
        {
            Items = new BindingList<CacheControlKeyValue>(
                (contentTypes ?? new Dictionary<string, string>())
                    .Select(kvp => new CacheControlKeyValue { Key = kvp.Key, Value = kvp.Value })
                    .ToList());
        }
    }
}
