/*
 * Builds an AzureAccountDetailsModel from optional account info, passing null from the
 * parameterless constructor, and accepts a key only when StorageAccountInfo.IsBase64String
 * approves it.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
	internal class AzureAccountDetailsController
	{
		public AzureAccountDetailsModel Model { get; private set; }

		public AzureAccountDetailsController() : this(null)
		{
		}


		public AzureAccountDetailsController(IStorageAccountInfo accountInfo)
		{
			Model = new AzureAccountDetailsModel(accountInfo);
		}

		public bool ValidateKey(string key)
		{
			return StorageAccountInfo.IsBase64String(key);
		}
	}
}
