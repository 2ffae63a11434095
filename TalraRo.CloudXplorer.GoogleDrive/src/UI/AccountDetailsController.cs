/*
 * Builds the details form's model from the given account info, which is null for a new account.
 */
namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    using TalraRo.CloudXplorer.Common.Storage;

    internal class AccountDetailsController
    {
        #region Properties

        public AccountDetailsModel Model { get; private set; }

        #endregion

        #region Ctor

        public AccountDetailsController(IStorageAccountInfo accountInfo)
        {
            this.Model = new AccountDetailsModel(accountInfo);
        }

        #endregion
    }
}
