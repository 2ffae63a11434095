/*
 * Builds the account details model from the given account info and exposes it for the form to bind
 * and edit.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal class AccountDetailsController
    {
        public AccountDetailsModel Model { get; private set; }

        public AccountDetailsController(IStorageAccountInfo accountInfo)
        {
            Model = new AccountDetailsModel(accountInfo);
        }
    }
}
