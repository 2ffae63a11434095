/*
 * Builds an AccountDetailsModel from the given account info and holds it for the details form.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    class AccountDetailsController
    {
        public AccountDetailsController(IStorageAccountInfo accountInfo)
        {
            Model = new AccountDetailsModel(accountInfo);
        }

        public AccountDetailsModel Model { get; private set; }
    }
}
