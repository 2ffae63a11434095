/*
 * Loads the children of one node in a folder-picking tree on a thread-pool task. A storage account
 * yields its containers, while a container or folder yields only the Folder entries among its
 * listed blobs; any other parent yields an empty sequence.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

#endregion

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{

    internal class BrowseFolderController
    {
        public BrowseFolderModel Model { get; private set; }

        public BrowseFolderController()
        {
            Model = new BrowseFolderModel();
        }

        /// <summary>
        /// The form tells the levels apart by testing the result against
        /// IEnumerable&lt;Container&gt; and IEnumerable&lt;Folder&gt;, so each branch's element
        /// type matters; blobs that are not folders are dropped.
        /// </summary>
        public Task<IEnumerable<object>> LoadItemsAsync(object parent)
        {
            return Task.Run<IEnumerable<object>>(async () =>
            {
                if (parent is IStorageAccount)
                {
                    return (await new BlobStorage((IStorageAccount)parent).ListContainersAsync(null, false)).ToList();
                }
                else if (parent is Container)
                {
                    var items = await ((Container)parent).ListBlobsAsync();
                    return items.OfType<Folder>().ToList();
                }
                else if (parent is Folder)
                {
                    var items = await ((Folder)parent).ListBlobsAsync();
                    return items.OfType<Folder>().ToList();
                }
                return Enumerable.Empty<object>();
            });
        }
    }
}
