/*
 * Turns raw storage objects into tree item wrappers and resolves container and folder items by
 * name. The factory is exported through MEF for the Azure blob account type.
 */
using System;
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [global::System.ComponentModel.Composition.Export(typeof(ICloudItemFactory))]
	[ExportMetadata("AccountType", StorageAccountType.AzureBlobs)]
	public class CloudItemFactory : ICloudItemFactory
    {
        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            return (ICloudAccountItem)CreateItem(account);
        }

        public ICloudItem CreateItem(object item)
        {
            // Types are tested in a fixed order: account, Container, Folder, MountPoint. Anything
            // left over is cast to Blob, so an object of another type throws InvalidCastException.
            var account = item as IStorageAccount;
            if (account != null)
            {
                return new AccountItem(account);
            }

            var container = item as Container;
            if (container != null) return new ContainerItem(container);

            var folder = item as Folder;
            if (folder != null) return new FolderItem(folder);

            var mountPoint = item as MountPoint;
            // A mount point is already an item and is returned without a wrapper.
            if (mountPoint != null) return mountPoint;

            return new BlobItem((Blob)item);
        }

        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            var accountItem = CreateAccountItem(account);

            var manager = new StorageManager();

            // The cast below assumes that the child StorageManager returns for this name is a
            // container item.
            var childItem = manager.GetChild(accountItem, name);
            return (ICloudContainerItem)childItem;
        }

        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            var containerItem = CreateContainerItem(account, name);

            var manager = new StorageManager();

            // TrimEnd strips all trailing slashes and then exactly one is added. For example,
            // "logs//" becomes "logs/", and "" becomes "/".
            var childItem = manager.GetChild(containerItem, prefix.TrimEnd('/') + "/");
            return (ICloudFolderItem)childItem;
        }
    }
}
