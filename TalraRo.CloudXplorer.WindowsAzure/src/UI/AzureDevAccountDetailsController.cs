/*
 * Holds the details model for a development storage account, built from optional account info, and
 * checks that a key entered for it is valid Base64.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    internal class AzureDevAccountDetailsController
    {
        public AzureDevAccountDetailsModel Model { get; private set; }

        public AzureDevAccountDetailsController()
            : this(null)
        {
        }

        public AzureDevAccountDetailsController(IStorageAccountInfo accountInfo)
        {
            Model = new AzureDevAccountDetailsModel(accountInfo);
        }

        /// <summary>
        /// Returns the result of the shared Base64 check without decoding or storing the key.
        /// </summary>
        public bool ValidateKey(string key)
        {
            return DevStorageAccountInfo.IsBase64String(key);
        }
    }
}
