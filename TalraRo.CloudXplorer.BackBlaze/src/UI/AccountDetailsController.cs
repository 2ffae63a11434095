/*
 * Creates the dialog's model once from the given account info and exposes it to the form.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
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
