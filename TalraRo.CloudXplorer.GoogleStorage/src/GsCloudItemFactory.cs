/*
 * Exported through MEF for Google Storage accounts, it turns raw storage objects into the item
 * wrappers the explorer works with. CreateItem dispatches on runtime type. The container and
 * folder creators resolve names through GsStorageManager, starting from a newly made account item.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Mount;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    [Export(typeof(ICloudItemFactory))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleStorage)]
    public class GsCloudItemFactory : ICloudItemFactory
    {
        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            // The cast holds because an IStorageAccount always takes the first branch of
            // CreateItem.
            return (ICloudAccountItem)CreateItem(account);
        }

        public ICloudItem CreateItem(object item)
        {
            if (item is IStorageAccount)
            {
                return new AccountItem((IStorageAccount)item);
            }

            if (item is GsBucket)
            {
                return new BucketItem((GsBucket)item);
            }

            if (item is GsFolder)
            {
                return new FolderItem((GsFolder)item);
            }

            // Mount points are already items and are returned unchanged.
            if (item is MountPoint)
            {
                return (MountPoint)item;
            }

            // Any other input is cast to GsObject and wrapped as an object item.
            return new ObjectItem((GsObject)item);
        }

        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            return (ICloudContainerItem)new GsStorageManager().GetChild(CreateAccountItem(account), name);
        }

        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            // Normalizes the prefix to end in exactly one slash, so "docs", "docs/" and "docs//"
            // all become "docs/".
            return (ICloudFolderItem)new GsStorageManager().GetChild(CreateContainerItem(account, name), prefix.TrimEnd('/') + "/");
        }
    }
}
