/*
 * Wraps a model built from the given account info and accepts a key only if it parses as a Base64
 * string.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class AccountDetailsController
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
