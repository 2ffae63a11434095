/*
 * Reloads the current folder unless the list is already loading. The cache entry keyed from the
 * selected tree item is removed, the list's current selection is kept for reselecting after it
 * repopulates, and the tree is refreshed.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class RefreshCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            return !IoC.Resolve<ListManager>().IsLoading;
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            Cache.Remove(CacheHelper.GetCacheKey(IoC.Resolve<HierarchyManager>().SelectedItem));

            // The selection is captured before Refresh runs, so the items chosen now can be
            // selected again afterwards.
            IoC.Resolve<ListManager>().SelectItemsAfterPopulate = IoC.Resolve<ListManager>().SelectedItems;

            IoC.Resolve<HierarchyManager>().Refresh();
        }
    }
}
