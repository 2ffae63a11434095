/*
 * Builds the account-details model from the given account info and holds it, so the form reads and
 * writes the same model.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class AccountDetailsController
    {
        public AccountDetailsModel Model { get; private set; }

        public AccountDetailsController(TalraRo.CloudXplorer.Common.Storage.IStorageAccountInfo accountInfo)
        {
            Model = new AccountDetailsModel(accountInfo);
        }
    }
}
