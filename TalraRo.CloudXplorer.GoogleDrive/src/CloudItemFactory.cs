/*
 * Exported through MEF for Google Drive accounts, it turns raw storage objects into browsable item
 * wrappers, choosing the wrapper type from each object's runtime type.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleDrive
{
    [Export(typeof(ICloudItemFactory))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    public class CloudItemFactory : ICloudItemFactory
    {
        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            return (ICloudAccountItem)CreateItem(account);
        }

        public ICloudItem CreateItem(object item)
        {
            if (item is IStorageAccount)
            {
                return new AccountItem((IStorageAccount)item);
            }

            if (item is Folder)
            {
                return new FolderItem((Folder)item);
            }

            // Anything that is not an account or a Folder is cast to File, so an object of another
            // type throws InvalidCastException.
            return new FileItem((File)item);
        }

        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            return new DriveItem(new Drive(account, new DriveProperties(name)));
        }

        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            // The prefix is normalised to end with exactly one slash, for example "docs//" and
            // "docs" both become "docs/", and is then resolved as a child of the account item.
            return (ICloudFolderItem) new StorageManager().GetChild(CreateAccountItem(account), prefix.TrimEnd('/') + "/");
        }
    }
}
