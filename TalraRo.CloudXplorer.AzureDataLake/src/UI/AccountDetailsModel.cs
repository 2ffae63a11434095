/*
 * Holds the editable fields of a Data Lake account and converts between them and account info
 * objects. The constructor copies values in. ToStorageAccountInfo builds a fresh account info
 * through the factory registered for the Azure Data Lake type rather than changing the original.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal class AccountDetailsModel
    {
        public string AccountName { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }
        
        public string Tenant { get; set; }

        public bool IsReadOnly { get; set; }

        public AccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            // Only the concrete StorageAccountInfo is read; a null input or any other type leaves
            // the strings null and IsReadOnly false.
            var adlInfo = accountInfo as StorageAccountInfo;
            if (adlInfo != null)
            {
                AccountName = adlInfo.AccountName;
                DisplayName = adlInfo.DisplayName;
                GroupName = adlInfo.GroupName;
                // The tenant travels in the account's AdditionalInfo field, matching how
                // ToStorageAccountInfo writes it back.
                Tenant = adlInfo.AdditionalInfo;
                IsReadOnly = adlInfo.IsReadOnly;
            }
        }

        public IStorageAccountInfo ToStorageAccountInfo()
        {
            var accountInfo = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.AzureDataLake).CreateAccountInfo(AccountName, null, true);

            accountInfo.IsReadOnly = IsReadOnly;
            accountInfo.AdditionalInfo = Tenant;

            // Blank names are not assigned, so whatever the factory set stays in place.
            if (!string.IsNullOrWhiteSpace(DisplayName))
            {
                accountInfo.DisplayName = DisplayName;
            }

            if (!string.IsNullOrWhiteSpace(GroupName))
            {
                accountInfo.GroupName = GroupName;
            }

            return accountInfo;
        }
    }
}
