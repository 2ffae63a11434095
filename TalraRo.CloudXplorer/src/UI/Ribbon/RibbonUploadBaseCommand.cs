/*
 * Enabled rule shared by the upload buttons: off while the list loads or no hierarchy item is
 * selected; otherwise the item's storage manager decides through SupportsPaste.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal abstract class RibbonUploadBaseCommand : RibbonCommand
    {
        public override bool CanExecute()
        {
            if (IoC.Resolve<ListManager>().IsLoading)
            {
                return false;
            }
            var item = IoC.Resolve<HierarchyManager>().SelectedItem;

            return item != null && IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SupportsPaste(item);
        }
    }
}
