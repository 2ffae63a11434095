/*
 * Creates favorites tree items from storage accounts and is exported through MEF under the
 * Favorites account type; it builds only account items, and container and folder requests return
 * null.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Favorites
{
    [Export(typeof(ICloudItemFactory))]
    [ExportMetadata("AccountType", StorageAccountType.Favorites)]
    public class CloudItemFactory : ICloudItemFactory
    {
        #region ICloudItemFactory Members

        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            // The cast is valid because CreateItem returns a FavAccountItem for any non-null
            // account, and a null account yields null, which the cast passes through.
            return (ICloudAccountItem)CreateItem(account);
        }

        public ICloudItem CreateItem(object item)
        {
            if (item is IStorageAccount)
            {
                return new FavAccountItem((IStorageAccount)item);
            }
            return null;
        }

        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            return null;
        }

        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            return null;
        }


        #endregion
    }
}
