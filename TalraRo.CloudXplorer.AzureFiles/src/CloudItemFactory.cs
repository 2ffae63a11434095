/*
 * Factory exported through MEF for the AzureFiles account type; it turns storage objects into the
 * item wrappers the explorer displays. CreateItem tests the type in this order: account, Share,
 * Folder, MountPoint. A mount point is returned unchanged, and anything else is cast to File. A
 * null item matches none of the tests, casts to a null File, and FileItem's constructor then
 * throws ArgumentNullException.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.AzureFiles.Mount;

namespace TalraRo.CloudXplorer.AzureFiles
{
    [Export(typeof(ICloudItemFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AzureFiles)]
    public class CloudItemFactory : ICloudItemFactory
    {
        #region ICloudItemFactory Members

        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            return (ICloudAccountItem)this.CreateItem(account);
        }

        public ICloudItem CreateItem(object item)
        {
            if (item is IStorageAccount)
            {
                return new AccountItem((IStorageAccount)item);
            }
            else if (item is Share)
            {
                return new ShareItem((Share)item);
            }
            else if (item is Folder)
            {
                return new FolderItem((Folder)item);
            }
            else if (item is MountPoint)
            {
                return (MountPoint)item;
            }
            return new FileItem((File)item);
        }

        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            // Builds the account item and asks StorageManager for its child with the given name.
            return (ICloudContainerItem)new StorageManager().GetChild(this.CreateAccountItem(account), name);
        }

        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            // The prefix always ends in exactly one slash before lookup: "a/b" and "a/b//" both
            // become "a/b/".
            return (ICloudFolderItem)new StorageManager().GetChild(this.CreateContainerItem(account, name), prefix.TrimEnd('/') + '/');
        }

        #endregion
    }
}
