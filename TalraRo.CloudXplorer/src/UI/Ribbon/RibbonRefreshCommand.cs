/*
 * Reloads the current hierarchy item from storage and reselects the list items that were selected
 * before. The command is disabled while the list is loading.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonRefreshCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonRefresh; }
        }

        public override bool CanExecute()
        {
            return !IoC.Resolve<ListManager>().IsLoading;
        }

        public override void Execute()
        {
            // The cached entry for the selected item is dropped so the refresh cannot be served
            // from the cache.
            Cache.Remove(CacheHelper.GetCacheKey(IoC.Resolve<HierarchyManager>().SelectedItem));
            // The selection is saved before Refresh repopulates the list; that order is required.
            IoC.Resolve<ListManager>().SelectItemsAfterPopulate = IoC.Resolve<ListManager>().SelectedItems;
            IoC.Resolve<HierarchyManager>().Refresh();
        }
    }
}
