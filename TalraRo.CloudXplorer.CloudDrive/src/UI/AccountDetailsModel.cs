/*
 * Holds editable copies of a storage account's name, display name, group and read-only flag, and
 * turns them back into a new account info made by the CloudDrive factory.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using System;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class AccountDetailsModel
    {
        public string AccountName { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }

        public bool IsReadOnly { get; set; }

        public AccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            // This is a direct cast, so null stays null and is skipped below, leaving every
            // property at its default. Any other IStorageAccountInfo type throws
            // InvalidCastException.
            var model = (StorageAccountInfo)accountInfo;
            if (model != null)
            {
                this.AccountName = model.AccountName;
                this.DisplayName = model.DisplayName;
                this.GroupName = model.GroupName;
                this.IsReadOnly = model.IsReadOnly;
            }
        }

        public IStorageAccountInfo ToStorageAccountInfo()
        {
            var factory = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.CloudDrive);

            // A model without an account name, such as one built from null, gets a fresh GUID
            // string as its name.
            var accountInfo = factory.CreateAccountInfo(this.AccountName ?? Guid.NewGuid().ToString(), null, true);

            accountInfo.IsReadOnly = this.IsReadOnly;

            // Blank names are not copied, so whatever the factory set stays in place.
            if (!string.IsNullOrWhiteSpace(this.DisplayName))
            {
                accountInfo.DisplayName = this.DisplayName;
            }

            if (!string.IsNullOrWhiteSpace(this.GroupName))
            {
                accountInfo.GroupName = this.GroupName;
            }

            return accountInfo;
        }
    }
}
