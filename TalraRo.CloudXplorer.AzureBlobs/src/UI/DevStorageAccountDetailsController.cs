/*
 * Builds a DevStorageAccountDetailsModel from optional account info, which is null for the
 * parameterless constructor, and checks keys with DevStorageAccountInfo.IsBase64String.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class DevStorageAccountDetailsController
    {
        public DevStorageAccountDetailsModel Model { get; private set; }

        public DevStorageAccountDetailsController() : this(null) { }

        public DevStorageAccountDetailsController(IStorageAccountInfo accountInfo)
        {
            Model = new DevStorageAccountDetailsModel(accountInfo);
        }

        public bool ValidateKey(string key)
        {
            return DevStorageAccountInfo.IsBase64String(key);
        }
    }
}
