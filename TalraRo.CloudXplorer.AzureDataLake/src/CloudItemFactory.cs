using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Azure.DataLake.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System.ComponentModel.Composition;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// CloudItemFactory in <see cref="TalraRo.CloudXplorer.Azure.DataLake"/>
    /// </summary>
    /// <seealso cref="ICloudItemFactory" />
    [Export(typeof(ICloudItemFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AzureDataLake)]
    public class CloudItemFactory : ICloudItemFactory
    {
        /// <summary>
        /// Creates the account item.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <returns></returns>
        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            // The cast holds because an IStorageAccount always takes the AccountItem branch of
            // CreateItem.
            return (ICloudAccountItem)this.CreateItem(account);
        }

        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public ICloudItem CreateItem(object item)
        {
            // The checks run in order; whatever matches none of the first three is treated as a
            // File.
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
                // A mount point is returned as it is, without being wrapped in another item.
                return (MountPoint)item;
            }

            // Any input that is not a File makes this cast throw InvalidCastException, and a null
            // input passes a null file to FileItem, which throws ArgumentNullException.
            return new FileItem((File)item);
        }

        /// <summary>
        /// Creates the container item.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            // Builds the root from the name alone; no other properties are filled in.
            return new RootItem(new Root(account, new BaseProperties(name)));
        }

        /// <summary>
        /// Creates the folder item.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="name">The name.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns></returns>
        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            // The prefix is normalised to end in exactly one slash, so "a/b" and "a/b//" both
            // become "a/b/"; a null prefix throws here, and the name argument is not used.
            return (ICloudFolderItem)new StorageManager().GetChild(this.CreateAccountItem(account), prefix.TrimEnd('/') + "/");
        }
    }
}
