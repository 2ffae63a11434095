/*
 * Editable copy of an S3 account's settings. The constructor copies them from an
 * S3StorageAccountInfo, or defaults to HTTPS for any other input. ToStorageAccountInfo builds a
 * new account info through the factory registered for AmazonS3.
 */
using System;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class AccountDetailsModel
    {
        public string AccountName { get; set; }

        public string AccountKey { get; set; }
        
        public bool UseHttps { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }

        public bool IsReadOnly { get; set; }

        public AccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            S3StorageAccountInfo awsAccountInfo = accountInfo as S3StorageAccountInfo;
            if (awsAccountInfo != null)
            {
                this.AccountName = awsAccountInfo.AccountName;
                this.AccountKey = awsAccountInfo.AccountKey;
                this.UseHttps = awsAccountInfo.UseHttps;
                this.IsReadOnly = awsAccountInfo.IsReadOnly;
                this.DisplayName = awsAccountInfo.DisplayName;
                this.GroupName = awsAccountInfo.GroupName;
            }
            else
            {
                // Any other account type, or null, leaves the text fields null and only switches
                // HTTPS on.
                this.UseHttps = true;
            }
        }

        public IStorageAccountInfo ToStorageAccountInfo()
        {
            IStorageAccountInfo accountInfo = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.AmazonS3).
                CreateAccountInfo(AccountName, AccountKey, UseHttps);
            accountInfo.IsReadOnly = IsReadOnly;

            // Blank display or group names are not applied, so the factory-created info keeps its
            // own values for them.
            if (!String.IsNullOrWhiteSpace(DisplayName))
                accountInfo.DisplayName = DisplayName;

            if (!String.IsNullOrWhiteSpace(GroupName))
                accountInfo.GroupName = GroupName;

            return accountInfo;
        }
    }
}
