/*
 * Turns raw storage objects into the cloud-item wrappers defined alongside it, and is exported
 * with CloudDrive AccountType metadata. CreateItem does the type dispatch that the other creation
 * methods build on.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using TalraRo.CloudXplorer.CloudDrive.Mount;

namespace TalraRo.CloudXplorer.CloudDrive
{
    [Export(typeof(ICloudItemFactory))]
    [ExportMetadata("AccountType", StorageAccountType.CloudDrive)]
    public class CloudItemFactory : ICloudItemFactory
    {
        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            return (ICloudAccountItem) CreateItem(account);
        }

        public ICloudItem CreateItem(object item)
        {
            // Any input that is none of the first three types is cast to File. An unrelated type
            // therefore throws InvalidCastException, and null reaches FileItem's constructor,
            // which throws ArgumentNullException.
            if (item is IStorageAccount) return new AccountItem((IStorageAccount) item);
            if (item is Folder) return new FolderItem((Folder) item);
            // A MountPoint is returned as it is, without a wrapper, so it serves as its own cloud
            // item.
            if (item is MountPoint) return (MountPoint) item;

            return new FileItem((File) item);
        }

        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            return new DriveItem(new Drive(account, new DriveProperties(name)));
        }

        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            // Normalizes the prefix to end in exactly one slash, so "docs" and "docs//" both
            // become "docs/", then resolves it below the account item.
            return (ICloudFolderItem) new StorageManager().GetChild(CreateAccountItem(account), prefix.TrimEnd('/') + "/");
        }
    }
}
