/*
 * Finds the children of a browse-tree node on a thread-pool task. A storage account yields its
 * buckets. A bucket or folder yields only its immediate subfolders, with placeholders skipped and
 * the hierarchy left unflattened. Any other object yields an empty sequence. The constructor only
 * wraps the starting source in a model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    class BrowseFolderController
    {
        public BrowseFolderModel Model { get; private set; }

        public BrowseFolderController(object source)
        {
            Model = new BrowseFolderModel(source);
        }

        /// <summary>
        /// Loads the folders for a given parent.
        /// </summary>
        public Task<IEnumerable<object>> LoadItemsAsync(object parent)
        {
            // use a lambda expression to represent a task to run
            Task<IEnumerable<object>> task = Task.Run<IEnumerable<object>>(async () =>
            {
                // The list's element type, S3Bucket or S3Folder, is what the form tests to choose
                // node icons, so these typed lists must be kept.
                if (parent is IStorageAccount)
                {
                    var storageAccount = (IStorageAccount)parent;
                    var buckets = await new S3Storage(storageAccount).ListBucketsAsync();
                    return buckets.ToList<S3Bucket>();
                }
                else if (parent is S3Bucket)
                {
                    var bucket = (S3Bucket)parent;
                    var items = await bucket.ListObjectsAsync(prefix:null, parent:null, skipPlaceHolder:true, flattenHierarchy:false);
                    return items.OfType<S3Folder>().ToList<S3Folder>();
                }
                else if (parent is S3Folder)
                {
                    var folder = (S3Folder)parent;
                    var items = await folder.ListObjectsAsync(skipPlaceHolder:true, flattenHierarchy:false);
                    return items.OfType<S3Folder>().ToList<S3Folder>();
                }
                else
                {
                    // An empty object sequence matches neither of the form's type checks, so no
                    // nodes are added.
                    return System.Linq.Enumerable.Empty<object>();
                }
            });
            return task;
        }

    }


}
