/*
 * Turns account, bucket, folder, mount-point and object values into the matching Amazon S3 tree
 * items. Container and folder items are found by name through S3StorageManager child lookups that
 * start from a new account item. It is exported through MEF with AccountType metadata so it is
 * chosen for S3 accounts.
 */
using System;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Export(typeof (ICloudItemFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AmazonS3)]
    public class S3CloudItemFactory : ICloudItemFactory
    {
        public ICloudAccountItem CreateAccountItem(IStorageAccount account)
        {
            return (ICloudAccountItem) CreateItem(account);
        }

        /// <summary>
        /// The type tests run in order, and mount points are returned unchanged. Anything left is
        /// cast to S3Object, so an argument of any other type fails that cast.
        /// </summary>
        public ICloudItem CreateItem(object item)
        {
            if (item is IStorageAccount)
            {
                return new AccountItem((IStorageAccount) item);
            }

            if (item is S3Bucket)
            {
                return new BucketItem((S3Bucket) item);
            }

            if (item is S3Folder)
            {
                return new FolderItem((S3Folder) item);
            }

            if (item is MountPoint)
            {
                return (MountPoint) item;
            }

            return new ObjectItem((S3Object) item);
        }

        public ICloudContainerItem CreateContainerItem(IStorageAccount account, string name)
        {
            // Looks up the bucket by name as a child of a freshly built account item.
            return (ICloudContainerItem) new S3StorageManager().GetChild(CreateAccountItem(account), name);
        }

        public ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix)
        {
            // Trailing slashes are trimmed and one is added back, so "docs", "docs/" and "docs//"
            // all look up the child "docs/".
            return (ICloudFolderItem) new S3StorageManager().GetChild(CreateContainerItem(account, name), prefix.TrimEnd('/') + "/");
        }
    }
}
