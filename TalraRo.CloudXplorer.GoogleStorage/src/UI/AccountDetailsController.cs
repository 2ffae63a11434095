/*
 * Holds the AccountDetailsModel that AccountDetailsForm fills its fields from on load and writes
 * back on OK. The model is built once from the account info given to the constructor.
 */
namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	using TalraRo.CloudXplorer.Common;
	using TalraRo.CloudXplorer.Common.Infrastructure;
	using TalraRo.CloudXplorer.Common.Storage;
	using System.Windows.Forms;

	class AccountDetailsController
	{
		#region Public Properties

		public AccountDetailsModel Model { get; private set; }

		#endregion
		#region Constructors

		public AccountDetailsController(IStorageAccountInfo accountInfo)
		{
			Model = new AccountDetailsModel(accountInfo);
		}

		#endregion
	}
}
