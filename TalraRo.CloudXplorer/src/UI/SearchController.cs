/*
 * Runs searches over one storage account and collects matching items into a SearchModel.
 * SearchAsync picks a depth search, which reads the term as a slash-separated path and goes down
 * one level per segment, or a pattern search, which lists every container's flattened contents and
 * matches each name against a wildcard pattern. Both clear Model.Result first, resolve storage
 * services from IoC by account type, run on a thread-pool task and end quietly on cancellation,
 * keeping whatever results were already added.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.UI.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.UI
{
    internal class SearchController
    {
        public SearchModel Model { get; private set; }

        public SearchController()
        {
            Model = new SearchModel();
        }

        public async Task SearchAsync(HandleRef owner, string term, StorageAccount account, bool isDepthSearch, CancellationToken token)
        {
            if (isDepthSearch)
            {
                await DepthSearchAsync(owner, term, account, token);
            }
            else
            {
                await PatternSearchAsync(owner, term, account, token);
            }
        }

        private async Task DoDepthSearchAsync(HandleRef owner, string[] terms, List<ICloudItem> parents, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            var newParents = new List<ICloudItem>();
            var term = terms.FirstOrDefault();
            if (term != null)
            {
                // Listing is needed when the segment has a wildcard or is the last one, since only
                // the last level can yield blobs; any other plain name is looked up directly with
                // GetChild.
                if (terms.First().IndexOfAny(new[] {'*', '?'}) >= 0 || terms.Length == 1)
                {
                    // The pattern is anchored at both ends and '?' becomes ".?", so "log?" matches
                    // "log" and "log1" but not "log12"; matching ignores case.
                    var regex = new Regex(
                      "^" + Regex.Escape(term).Replace(@"\*", ".*").Replace(@"\?", ".?") + "$",
                      RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    foreach (var p in parents)
                    {
                        token.ThrowIfCancellationRequested();

                        try
                        {
                            var items =
                              await IoC.Resolve<IStorageManager>(p.StorageAccount.Type).ListAsync(owner, p, ListBehavior.Folders | ListBehavior.Files, token);

                            foreach (var item in items)
                            {
                                if (item is ICloudContainerItem || item is ICloudFolderItem)
                                {
                                    if (regex.IsMatch(item.Name))
                                    {
                                        newParents.Add(item);
                                    }
                                }
                                else if (item is ICloudBlobItem)
                                {
                                    // Blobs cannot be descended into, so they count only when this
                                    // is the final segment.
                                    if (regex.IsMatch(item.Name) && terms.Length < 2)
                                    {
                                        Model.Add(item);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // A failed listing skips only this parent; the other parents and the
                            // levels below them are still searched.
                            continue;
                        }
                    }
                }
                else
                {
                    foreach (var p in parents)
                    {
                        // A null child ends that branch of the path; the other parents go on.
                        var item = IoC.Resolve<IStorageManager>(p.StorageAccount.Type).GetChild(p, term);
                        if (item != null)
                        {
                            newParents.Add(item);
                        }
                    }
                }

                // Recursion runs even when newParents is empty; the deeper calls then find nothing
                // and add nothing.
                await DoDepthSearchAsync(owner, terms.Skip(1).ToArray(), newParents, token);
            }
            else
            {
                // Terms are exhausted, so every parent that survived all levels is a result. A
                // term made only of separators gives no terms at all, which adds the account item
                // itself.
                foreach (var p in parents)
                {
                    Model.Add(p);
                }
            }
        }

        private async Task DepthSearchAsync(HandleRef owner, string term, StorageAccount account, CancellationToken token)
        {
            Model.Result.Clear();

            // Cancellation anywhere in the search is swallowed here; other exceptions reach the
            // caller, except listing failures, which DoDepthSearchAsync catches per parent.
            try
            {
                var accItem = IoC.Resolve<ICloudItemFactory>(account.Type).CreateAccountItem(account);

                await Task.Run(async () =>
                {
                    // Both separator kinds are accepted and empty entries dropped, so "a//b/"
                    // becomes ["a", "b"].
                    var terms = term.Split(new[] {'/', '\\'}, StringSplitOptions.RemoveEmptyEntries);
                    await DoDepthSearchAsync(owner, terms, new List<ICloudItem> { accItem }, token);
                }, token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task PatternSearchAsync(HandleRef owner, string term, StorageAccount account, CancellationToken token)
        {
            Model.Result.Clear();

            // Unlike the depth search, this pattern is not anchored, so "log" matches anywhere in
            // a name, such as "catalog.txt".
            var regex = new Regex(
               Regex.Escape(term).Replace(@"\*", ".*").Replace(@"\?", ".?"),
               RegexOptions.IgnoreCase | RegexOptions.Singleline);

            try
            {
                var accItem = IoC.Resolve<ICloudItemFactory>(account.Type).CreateAccountItem(account);

                await Task.Run(async () =>
                {
                    List<ICloudContainerItem> containers;

                    // Matching containers are results themselves; all containers, matching or not,
                    // are still searched inside.
                    if (IoC.Resolve<IStorageManager>(account.Type).SupportsContainers())
                    {
                        var items =
                          await IoC.Resolve<IStorageManager>(account.Type).ListAsync(owner, accItem, ListBehavior.None, token);

                        containers =
                          items.OfType<ICloudContainerItem>().ToList();

                        foreach (var container in containers)
                        {
                            if (regex.IsMatch(container.Name))
                            {
                                Model.Add(container);
                            }
                        }
                    }
                    else
                    {
                        // Without containers, the whole account is searched through one container
                        // item named by Resources.Root.
                        containers = new List<ICloudContainerItem>()
                        {
                          IoC.Resolve<ICloudItemFactory>(account.Type).CreateContainerItem(account, Resources.Root)
                        };
                    }

                    token.ThrowIfCancellationRequested();

                    // Per container: one flattened listing of folders and files, where each
                    // matching item is added and its unlisted ancestor folders are matched by
                    // walking up.
                    var containerChildrenAction = new Func<ICloudContainerItem, Task>(async x =>
                    {
                        var items = await IoC.Resolve<IStorageManager>(account.Type).ListAsync(owner, x, ListBehavior.Folders | ListBehavior.Files | ListBehavior.FlattenHierarchy, token);

                        ICloudItem unfoundParent = null;
                        var unfoundParents = new Dictionary<ICloudItem, ICloudItem>();

                        foreach (var item in items)
                        {
                            var parent = item.GetParent();
                            // The walk runs only when the parent differs from the last one walked,
                            // so siblings listed in a row share one walk. For a/b/1.txt,
                            // a/b/2.txt, a/c.txt, the first walks b then a, the second skips, and
                            // the third walks a again.
                            if (!Equals(parent, unfoundParent))
                            {
                                // We have a new parent chain to check.
                                // Walk up from the parent to the container and add each
                                // matching folder that has not been added yet.

                                unfoundParent = parent;
                                while (true)
                                {
                                    // The walk stops at the container or account, which are never
                                    // added here; containers were handled from the top-level
                                    // listing.
                                    if (unfoundParent == null || unfoundParent is ICloudAccountItem || unfoundParent is ICloudContainerItem)
                                    {
                                        break;
                                    }
                                    // The dictionary keeps a folder reached from several children
                                    // from being added twice; only matching folders are recorded.
                                    if (!unfoundParents.ContainsKey(unfoundParent) && regex.IsMatch(unfoundParent.Name))
                                    {
                                        Model.Add(unfoundParent);
                                        unfoundParents[unfoundParent] = unfoundParent;
                                    }
                                    unfoundParent = unfoundParent.GetParent();
                                }
                            }

                            if (regex.IsMatch(item.Name))
                            {
                                Model.Add(item);
                            }

                            token.ThrowIfCancellationRequested();
                        }
                    });

                    // Containers are searched concurrently, up to TaskHelper.Dop at once, so
                    // Model.Add is called from several tasks.
                    await ParallelHelper.ForEachAsync(containers, TaskHelper.Dop, containerChildrenAction, token);
                }, token);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
