/*
 * Loads the children of a storage-browser node, or the saved accounts, on a BackgroundWorker and
 * hands the outcome to a callback as (error, result). An account yields its blob containers, and a
 * container or directory yields only its blob directories. Each call makes a new worker, so calls
 * can overlap and their results arrive in the order the work completes.
 */
using System;
using System.Linq;
using System.ComponentModel;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.UI
{
	internal class BrowseFolderController
    {
        public BrowseFolderModel Model { get; private set; }

        public BrowseFolderController()
        {
            this.Model = new BrowseFolderModel();
        }

        /// <summary>
        /// A parent of any other type, including null, leaves the result unset, so the callback
        /// gets (null, null).
        /// </summary>
        public void LoadItems(object parent, Action<Exception, object> callback)
        {
            BackgroundWorker loadWorker = new BackgroundWorker();
            loadWorker.DoWork += (sender, e) =>
                {
                    if (parent is IStorageAccount)
                    {
                        // Load blob containers
                        var storage = new Services.BlobService.BlobStorage((IStorageAccount)parent);
                        // ToList runs the listing here on the worker thread, not later wherever
                        // the caller enumerates it.
                        e.Result = storage.ListContainers(null).ToList();
                    }
                    else if (parent is Services.BlobService.Container)
                    {
                        // Load directories
                        e.Result = ((Services.BlobService.Container)parent).ListBlobs().OfType<Services.BlobService.BlobDirectory>().ToList();
                    }
                    else if (parent is BlobDirectory)
                    {
                        // Load sub directories
                        e.Result = ((BlobDirectory)parent).ListBlobs().OfType<Services.BlobService.BlobDirectory>().ToList();
                    }
                };

            loadWorker.RunWorkerCompleted += (sender, e) =>
                {
                    // Result is read only when Error is null, because reading it after a failure
                    // throws.
                    callback(e.Error, (e.Error == null) ? e.Result : null);
                };

            loadWorker.RunWorkerAsync();
        }

        public void LoadAccounts(Action<Exception, object> callback) 
        {
            BackgroundWorker loadWorker = new BackgroundWorker();
            loadWorker.DoWork += (sender, e) =>
                {
                    e.Result = PersistenceHelper.LoadAccounts();
                };

            loadWorker.RunWorkerCompleted += (sender, e) =>
                {
                    callback(e.Error, (e.Error == null) ? e.Result : null);
                };

            loadWorker.RunWorkerAsync();
        }
    }  
}
