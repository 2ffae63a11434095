using System.ComponentModel.Composition;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// OneDrive Account Information factory.
    /// </summary>
    [Export(typeof(IStorageAccountInfoFactory))]
    [ExportMetadata("AccountType", StorageAccountType.OneDrive)]
    public class OneDriveStorageAccountInfoFactory : IStorageAccountInfoFactory
    {
        /// <summary>
        /// Creates an account information instance from a shared access signature.
        /// </summary>
        /// <param name="sharedAccessUri">The shared access signature.</param>
        /// <returns>An instance of an <see cref="IStorageAccountInfo" />, otherwise null.</returns>
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
        {
            // Creating an account from a shared access URI is not supported, so this always
            // returns null.
            return null;
        }
        /// <summary>
        /// Creates an instance of an account information class.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="accountKey">The account key.</param>
        /// <param name="useHttps">if set to <c>true</c> [use HTTPS].</param>
        /// <returns>An instance of an <see cref="IStorageAccountInfo" />.</returns>
        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
        {
            // The account key is passed on but not kept by the constructor.
            return new OneDriveStorageAccountInfo(accountName, accountKey)
            {
                UseHttps = useHttps
            };
        }

        /// <summary>
        /// Creates a storage account information from an XML element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="decrypt">if set to <c>true</c> decrypt information.</param>
        /// <param name="userScope">if set to <c>true</c> user scope.</param>
        /// <returns>
        /// An instance of an <see cref="IStorageAccountInfo" />.
        /// </returns>
        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
        {
            // Loading is delegated so that XML parsing lives in one place on the info class.
            return OneDriveStorageAccountInfo.Load(element, decrypt, userScope);
        }
    }
}
