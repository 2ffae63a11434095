/*
 * Maps storage objects to the cloud item wrappers for blob accounts. It is exported through MEF
 * once per account type, so the development-storage factory below reuses the same mapping
 * unchanged.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure
{
  [Export(typeof(ICloudItemFactory)), ExportMetadata("AccountType", StorageAccountType.AzureBlob)]
  public class AzureCloudItemFactory : ICloudItemFactory
  {
    public ICloudAccountItem CreateAccountItem(IStorageAccount account)
    {
      // The cast relies on CreateItem taking its first branch for an IStorageAccount and returning
      // the account wrapper.
      return (ICloudAccountItem)CreateItem(account);
    }

    public ICloudItem CreateItem(object item)
    {
      if (item is IStorageAccount)
      {
        return new AccountItem((IStorageAccount)item);
      }

      if (item is Container)
      {
        return new ContainerItem((Container)item);
      }

      if (item is BlobDirectory)
      {
        return new DirectoryItem((BlobDirectory)item);
      }

      // Anything that is not an account, container or directory is treated as a blob; any other
      // type fails at this cast.
      return new BlobItem((Blob)item);
    }
  }

  [Export(typeof(ICloudItemFactory)), ExportMetadata("AccountType", StorageAccountType.AzureBlobDevelopment)]
  public class AzureDevCloudItemFactory : AzureCloudItemFactory
  {
  }
}
