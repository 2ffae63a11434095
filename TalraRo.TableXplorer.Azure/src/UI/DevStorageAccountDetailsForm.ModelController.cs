/*
 * Model and controller behind a development storage account details form. The model loads its
 * fields from existing development account info, or takes default name and key values when none is
 * given. It converts back to account info through the factory resolved for development storage.
 * The controller only creates the model and checks keys for Base64 form.
 */
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Azure.UI
{
    class DevStorageAccountDetailsModel
    {
        public string AccountName { get; set; }
        public string AccountKey { get; set; }
        public string GroupName { get; set; }
        public bool UseSecondaryEndpoint { get; set; }

        public DevStorageAccountDetailsModel(Common.Storage.IStorageAccountInfo accountInfo)
        {
            // A null argument casts to null and takes the defaults branch; a non-null info of any
            // other type makes this cast throw.
            var devInfo = (DevStorageAccountInfo)accountInfo;
            if (devInfo == null)
            {
                // Set default values
                AccountName = "devstoreaccount1";
                AccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
            }
            else
            {
                AccountName = devInfo.AccountName;
                AccountKey = devInfo.AccountKey;
                UseSecondaryEndpoint = devInfo.UseSecondaryEndpoint;
                GroupName = devInfo.GroupName;
            }
        }

        public Common.Storage.IStorageAccountInfo ToStorageAccountInfo()
        {
            // The factory's result must be a DevStorageAccountInfo for the cast below to work; the
            // secondary flag and group name are set after creation.
            var factory = Common.IoC.Resolve<Common.Storage.IStorageAccountInfoFactory>(Common.Storage.StorageAccountType.WindowsAzureDevStorage);
            var info = factory.CreateAccountInfo(AccountName, AccountKey, false);
            ((DevStorageAccountInfo)info).UseSecondaryEndpoint = UseSecondaryEndpoint;
            info.GroupName = this.GroupName;
            return info;
        }
    }

    class DevStorageAccountDetailsController
    {
        public DevStorageAccountDetailsModel Model { get; private set; }

        public DevStorageAccountDetailsController()
            : this(null)
        {
        }

        public DevStorageAccountDetailsController(Common.Storage.IStorageAccountInfo accountInfo)
        {
            Model = new DevStorageAccountDetailsModel(accountInfo);
        }

        /// <summary>
        /// Only the Base64 form of the key is checked, not whether the key is accepted by the
        /// service.
        /// </summary>
        public bool ValidateKey(string key)
        {
            // The keys don't always pass the Base 64 check in this simulator, 
            // but this check will disallow any strings that just contains letters and numbers
            return DevStorageAccountInfo.IsBase64String(key);
        }
    }
}
