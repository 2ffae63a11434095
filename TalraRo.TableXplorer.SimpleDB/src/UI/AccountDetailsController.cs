/*
 * Builds an AccountDetailsModel from the given account information once, at construction, and
 * exposes it as Model.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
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
