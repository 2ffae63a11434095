/*
 * Maps raw BackBlaze objects to their item wrappers, and is exported for lookup by the BackBlaze
 * AccountType metadata. CreateItem picks the wrapper from the object's runtime type. The container
 * and folder methods start from the account item and resolve children through
 * StorageManager.GetChild, one level at a time.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.BackBlaze.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze
{
    [Export(typeof(ICloudItemFactory))]
    [ExportMetadata("AccountType", StorageAccountType.BackBlaze)]
    public class CloudItemFactory : ICloudItemFactory
    {
        #region ICloudItemFactory Members

        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            return (ICloudAccountItem)CreateItem(account);
        }

        public ICloudItem CreateItem(object item)
        {
            // The checks run in a fixed order. Any object that matches none of them is cast to
            // B2File, so a non-null object of another type throws InvalidCastException.
            if (item is IStorageAccount)
            {
                return new AccountItem((IStorageAccount)item);
            }
            if (item is B2Bucket)
            {
                return new BucketItem((B2Bucket)item);
            }
            if (item is B2Folder)
            {
                return new FolderItem((B2Folder)item);
            }

            if (item is MountPoint)
            {
                // A MountPoint is returned unchanged instead of being wrapped.
                return (MountPoint)item;
            }

            return new FileItem((B2File)item);
        }

        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            return (ICloudContainerItem)new StorageManager().GetChild(CreateAccountItem(account), name);
        }

        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            // The prefix gets exactly one trailing slash before lookup, for example "docs/2020//"
            // becomes "docs/2020/" and "docs" becomes "docs/".
            return (ICloudFolderItem)new StorageManager().GetChild(
                                   CreateContainerItem(account, name),
                                   prefix.TrimEnd('/') + "/");
        }

        #endregion
    }
}
