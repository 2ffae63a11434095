/*
 * Wraps a storage account's details in a model for the account details UI and checks that an
 * entered key is Base64.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI {
	
	internal class AccountDetailsController {

		public AccountDetailsModel Model { get; private set; }

		public AccountDetailsController(IStorageAccountInfo accountInfo) {
			Model = new AccountDetailsModel(accountInfo);
		}

		public bool ValidateKey(string key) {
			return StorageAccountInfo.IsBase64String(key);
		}

	}
}
