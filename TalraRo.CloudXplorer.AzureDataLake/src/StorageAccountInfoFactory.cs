using System.ComponentModel.Composition;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// StorageAccountInfoFactory in <see cref="TalraRo.CloudXplorer.Azure.DataLake"/>
    /// </summary>
    /// <seealso cref="IStorageAccountInfoFactory" />
    [Export(typeof(IStorageAccountInfoFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AzureDataLake)]
    public class StorageAccountInfoFactory : IStorageAccountInfoFactory
    {
        /// <summary>
        /// Creates the account info.
        /// </summary>
        /// <param name="sharedAccessUri">The shared access URI.</param>
        /// <returns></returns>
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            // Accounts cannot be created from a shared access URI, so this always returns null.
            return null;
        }

        /// <summary>
        /// Creates the account info.
        /// </summary>
        /// <param name="accountName">The account.</param>
        /// <param name="accountKey">The account key.</param>
        /// <param name="useHttps">if set to <c>true</c> use HTTPS.</param>
        /// <returns></returns>
        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            // The key and useHttps arguments are ignored, so the account info is built from the
            // name alone.
            return new StorageAccountInfo(accountName);
        }

        /// <summary>
        /// Creates the account info.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="decrypt">if set to <c>true</c> decrypt.</param>
        /// <param name="userScope">if set to <c>true</c> user scope.</param>
        /// <returns></returns>
        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
        {
            return StorageAccountInfo.Load(element, decrypt, userScope);
        }
    }
}
