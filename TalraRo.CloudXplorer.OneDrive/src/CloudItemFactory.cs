using System.ComponentModel.Composition;
using System.Security.Permissions;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;
using TalraRo.CloudXplorer.OneDrive.Mount;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// Creates OneDrive CloudItem objects.
    /// </summary>
    [Export(typeof(ICloudItemFactory))]
    [ExportMetadata("AccountType", StorageAccountType.OneDrive)]
    public class CloudItemFactory : ICloudItemFactory
    {
        /// <summary>
        /// Creates an instance of an <see cref="ICloudAccountItem"/>.
        /// </summary>
        /// <param name="account">The account from which the item was obtained.</param>
        /// <returns>
        /// An instance of an <see cref="ICloudAccountItem"/>.
        /// </returns>
        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            // The cast holds because CreateItem returns an AccountItem for every IStorageAccount.
            return (ICloudAccountItem)CreateItem(account);
        }

        /// <summary>
        /// Creates an instance of an <see cref="ICloudItem"/>.
        /// </summary>
        /// <param name="item">The native item to encapsulate.</param>
        /// <returns>
        /// An instance of an <see cref="ICloudItem"/>.
        /// </returns>
        public ICloudItem CreateItem(object item)
        {
            // The order of the type checks matters: anything that is none of the earlier types is
            // cast to File at the end.
            if (item is IStorageAccount)
            {
                return new AccountItem((IStorageAccount)item);
            }

            if (item is Folder)
            {
                return new FolderItem((Folder)item);
            }

            if (item is MountPoint)
            {
                // A MountPoint is already returned as a cloud item, so it is passed back without
                // wrapping.
                return (MountPoint)item;
            }

            // Any other type, including null, fails this cast; null gives a null File, which
            // FileItem then rejects.
            return new FileItem((File)item);
        }

        /// <summary>
        /// Creates an instance of an <see cref="ICloudContainerItem" />.
        /// </summary>
        /// <param name="account">The storage account.</param>
        /// <param name="name">The container name.</param>
        /// <returns>An instance of an <see cref="ICloudContainerItem" />.</returns>
        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            // The name is used both as the drive's identifier and as its display name.
            return new DriveItem(
                new Drive(account, new DriveProperties(name, name))
            );
        }

        /// <summary>
        /// Creates an instance of an <see cref="ICloudFolderItem" />.
        /// </summary>
        /// <param name="account">The storage account.</param>
        /// <param name="name">The folder name.</param>
        /// <param name="prefix">The folder prefix.</param>
        /// <returns>An instance of an <see cref="ICloudFolderItem" />.</returns>
        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            // The prefix is normalised to exactly one trailing slash, so "a/b" and "a/b//" both
            // resolve as "a/b/". A null prefix throws.
            return (ICloudFolderItem)new OneDriveStorageManager().GetChild(
                CreateAccountItem(account), prefix.TrimEnd('/') + "/");
        }
    }
}
