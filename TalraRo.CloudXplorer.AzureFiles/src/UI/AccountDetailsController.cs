/*
 * Wraps the account info in an AccountDetailsModel and accepts a key only when
 * StorageAccountInfo.IsBase64String finds it valid Base64.
 */
using System.Security.Cryptography;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    class AccountDetailsController
    {
        public AccountDetailsModel Model { get; private set; }

        public AccountDetailsController(IStorageAccountInfo accountInfo)
        {
            Model = new AccountDetailsModel(accountInfo);
        }
        public bool ValidateKey(string key)
        {
            return StorageAccountInfo.IsBase64String(key);
        }
    }
}
