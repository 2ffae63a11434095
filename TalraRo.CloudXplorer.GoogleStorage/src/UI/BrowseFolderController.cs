/*
 * Loads the children of one node of a Google Storage browse tree: an account object yields its
 * buckets, a bucket or folder yields only its subfolders, and any other object yields an empty
 * sequence. All the work runs inside a thread-pool task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    internal class BrowseFolderController
    {
        public BrowseFolderModel Model { get; private set; }

        public BrowseFolderController(object source)
        {
            Model = new BrowseFolderModel(source);
        }

        public Task<IEnumerable<object>> LoadItemsAsync(object parent)
        {
            return Task.Run<IEnumerable<object>>(async () =>
            {
                if (parent is IStorageAccount)
                {
                    var buckets = await new GsStorage((IStorageAccount)parent).ListBucketsAsync();

                    return buckets.ToList();
                }
                if (parent is GsBucket)
                {
                    var items = await ((GsBucket)parent).ListObjectsAsync(null, null, true, false, false);

                    // OfType drops everything that is not a folder, and the resulting
                    // List<GsFolder> is what the form's IEnumerable<GsFolder> check matches when
                    // it picks the folder icon.
                    return items.OfType<GsFolder>().ToList();
                }
                if (parent is GsFolder)
                {
                    var items = await ((GsFolder)parent).ListObjectsAsync(true, false, false);

                    return items.OfType<GsFolder>().ToList();
                }

                return Enumerable.Empty<object>();
            });
        }
    }
}
