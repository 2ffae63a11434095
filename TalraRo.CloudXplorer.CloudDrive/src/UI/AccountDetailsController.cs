/*
 * Wraps an account's details in an AccountDetailsModel that is built once in the constructor and
 * exposed read-only.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class AccountDetailsController
    {
        public AccountDetailsModel Model { get; private set; }

        public AccountDetailsController(IStorageAccountInfo accountInfo)
        {
            this.Model = new AccountDetailsModel(accountInfo);
        }
    }
}
