/*
 * Lists every blob of a container on a background thread, sorts them by the model's sort type and
 * puts them in the model's result list. IsLoading is true from the start of ListBlobs until its
 * completion handler runs. Abort cancels the token source, whose registered callback asks the
 * worker to cancel; the loop checks for that after each blob.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Metadata;
using TalraRo.AzureXplorer.Services.BlobService;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer.UI
{
    internal class ReportController
    {
        public ReportModel Model { get; private set; }

        /// <summary>
        /// Non-null only while a listing runs; IsLoading and Abort both depend on it.
        /// </summary>
        private CancellationTokenSource CancellationToken { get; set; }

        public ReportController(Container container)
        {
            Model = new ReportModel(container);
        }

        public bool IsLoading
        {
            get
            {
                return this.CancellationToken != null;
            }
        }

        public void Abort()
        {
            // Does nothing when no listing runs or cancellation was already requested.
            if (this.CancellationToken != null && !this.CancellationToken.IsCancellationRequested)
                this.CancellationToken.Cancel();
        }

        public void ListBlobs(Action<Exception> callback)
        {
            // Old results are cleared at once, so the list is empty while loading.
            Model.Result.Clear();

            this.CancellationToken = new CancellationTokenSource();

            BackgroundWorker worker = new BackgroundWorker() { WorkerSupportsCancellation = true };

            worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                List<IBlobItem> items = new List<IBlobItem>();

                foreach(IBlobItem item in Model.Container.ListBlobsHierarchy(false, false))
                {
                    items.Add(item);

                    // Checked after every blob so a cancelled listing stops early and leaves
                    // e.Result null.
                    if (worker.CancellationPending)
                        return;
                }

                if(!worker.CancellationPending) 
                {
                    items.Sort(new BlobItemComparer(Model.SortType));
                    e.Result = items;
                }
            };

            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                if (this.CancellationToken != null)
                {
                    // Disposing and clearing the source makes IsLoading false before the callback
                    // runs.
                    CancellationToken.Dispose();
                    this.CancellationToken = null;
                }

                // A null result, as left by a cancelled run, adds nothing.
                if(!e.Cancelled && e.Error == null && e.Result != null) 
                    Model.Result.AddRange((IEnumerable<IBlobItem>) e.Result);

                callback(e.Cancelled ? null : e.Error);
            };

            // Connects Abort to the worker; it is registered before the worker starts.
            CancellationToken.Token.Register(() => worker.CancelAsync());

            worker.RunWorkerAsync();
        }
    }
}
