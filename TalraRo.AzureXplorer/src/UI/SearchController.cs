/*
 * Searches a container's blob hierarchy on a background worker for names that match a wildcard
 * term. It adds each matching item and each matching ancestor directory to the model's result.
 * Search creates the worker and a cancellation source, and Abort cancels that source, which in
 * turn asks the worker to stop. When the worker finishes, the source is disposed and the callback
 * receives any error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using TalraRo.AzureXplorer.Services.BlobService;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer.UI
{
    internal class SearchController
    {
        #region Properties

        public SearchModel Model { get; private set; }

        private CancellationTokenSource CancellationToken { get; set; }

        #endregion

        #region Constructors

        public SearchController(Container container)
        {
            Model = new SearchModel(container);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing when no search is running or when cancellation has already been requested.
        /// </summary>
        public void Abort()
        {
            if (CancellationToken != null && !CancellationToken.IsCancellationRequested)
            {
                CancellationToken.Cancel();
            }
        }

        public void Search(string term, Action<Exception> callback)
        {
            Model.Result.Clear();
            // Escapes the term, then turns the escaped * and ? back into regex wildcards, where ?
            // allows zero or one character. For example, log*.txt becomes log.*\.txt, which is
            // matched case-insensitively and unanchored, so it can match anywhere in a name.
            var regex = new Regex(Regex.Escape(term).Replace("\\*", ".*").Replace("\\?", ".?"),
                                  RegexOptions.IgnoreCase | RegexOptions.Singleline);
            CancellationToken = new CancellationTokenSource();
            var worker = new BackgroundWorker {WorkerSupportsCancellation = true};
            worker.DoWork += (sender, e) =>
                                 {
                                     IBlobItem lastParent = null;
                                     // Tracks the ancestor directories already added, so each one
                                     // is added at most once even when many items share it.
                                     var foundDirectories = new Dictionary<IBlobItem, IBlobItem>();
                                     foreach (var item in Model.Container.ListBlobsHierarchy(true, false))
                                     {
                                         var parent = item.Parent;
                                         // Ancestors are walked only when the parent differs from
                                         // the previous item's parent, so consecutive siblings
                                         // don't repeat the walk.
                                         if (!Equals(parent, lastParent))
                                         {
                                             lastParent = parent;
                                             while (parent != null)
                                             {
                                                 if (!foundDirectories.ContainsKey(parent) &&
                                                     regex.IsMatch(parent.Name))
                                                 {
                                                     Model.Add(parent);
                                                     foundDirectories[parent] = parent;
                                                 }
                                                 parent = parent.Parent;
                                             }
                                         }
                                         if (regex.IsMatch(item.Name))
                                         {
                                             Model.Add(item);
                                         }
                                         // Cancellation is checked after each item, so a stop
                                         // request takes effect only between items.
                                         if (worker.CancellationPending)
                                         {
                                             return;
                                         }
                                     }
                                 };
            worker.RunWorkerCompleted += (sender, e) =>
                                             {
                                                 // Disposes and clears the source, so calling Abort
                                                 // after the search completes does nothing.
                                                 if (CancellationToken != null)
                                                 {
                                                     CancellationToken.Dispose();
                                                     CancellationToken = null;
                                                 }
                                                 // A cancelled run reports no error. The callback
                                                 // must not be null, because it is called without a
                                                 // check.
                                                 callback(e.Cancelled ? null : e.Error);
                                             };
            // Links the token to the worker, so the Cancel call in Abort becomes CancelAsync and
            // sets CancellationPending.
            CancellationToken.Token.Register(() => worker.CancelAsync());
            worker.RunWorkerAsync();
        }

        #endregion
    }
}
