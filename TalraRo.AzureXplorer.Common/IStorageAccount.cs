namespace TalraRo.AzureXplorer.Common
{
    /// <summary>
    /// A storage account as the storage clients read it; AzureXplorer.Services' StorageAccount implements it.
    /// </summary>
    public interface IStorageAccount
    {
        string AccountName { get; }

        string AccountKey { get; }

        bool UseHttps { get; }

        string DomainName { get; }

        int Retries { get; }

        bool IsDevStorage { get; }
    }
}
