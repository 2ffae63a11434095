/*
 * Holds editable OneDrive account fields, copied from an existing account info or left empty for a
 * new one. ToStorageAccountInfo turns them back into an account info through the OneDrive factory
 * resolved from the IoC container.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using System;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    class AccountDetailsModel
    {
        public AccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            // The cast throws for a non-OneDrive info. A null info casts to null and leaves every
            // property at its default.
            OneDriveStorageAccountInfo accountInfoInternal = (OneDriveStorageAccountInfo)accountInfo;

            if (accountInfoInternal != null)
            {
                AccountName = accountInfoInternal.AccountName;
                DisplayName = accountInfoInternal.DisplayName;
                GroupName = accountInfoInternal.GroupName;
                IsReadOnly = accountInfoInternal.IsReadOnly;
                IsBusiness = accountInfoInternal.IsBusiness;

                // For business accounts, the tenant is kept in AdditionalInfo.
                if (accountInfoInternal.IsBusiness)
                {
                    Tenant = accountInfoInternal.AdditionalInfo;
                }
            }
        }

        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public string GroupName { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsBusiness { get; set; }
        public string Tenant { get; set; }

        public IStorageAccountInfo ToStorageAccountInfo()
        {
            IStorageAccountInfo result;

            var factory = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.OneDrive);

            // A new account with no name gets a fresh GUID string as its account name.
            var accountName = (AccountName ?? Guid.NewGuid().ToString());

            result = factory.CreateAccountInfo(accountName, null, true);
            result.IsReadOnly = IsReadOnly;
            // Non-business accounts store no tenant, even if Tenant holds text.
            result.AdditionalInfo = IsBusiness ? Tenant : null;

            // A blank display or group name is not assigned, leaving the value the created info
            // already has.
            if (!string.IsNullOrWhiteSpace(DisplayName))
            {
                result.DisplayName = DisplayName;
            }

            if (!string.IsNullOrWhiteSpace(GroupName))
            {
                result.GroupName = GroupName;
            }

            return result;
        }
    }
}
