/*
 * Holds the editable fields of one account as plain properties. They are filled either from an
 * existing account record or from new-account defaults. ToStorageAccountInfo turns them back into
 * a new record through the factory registered for Azure Files. The constructor sets exactly one of
 * the two mode flags. ToStorageAccountInfo reads only UseAccountNameAndKey to choose which path to
 * take.
 */
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class AccountDetailsModel
    {
        public string AccountName { get; set; }
        public string AccountKey { get; set; }
        public string Endpoint { get; set; }
        public bool UseHttps { get; set; }
        public string DisplayName { get; set; }
        public string GroupName { get; set; }
        public string SharedAccessUri { get; set; }
        public string DomainName { get; set; }
        public bool UseAccountNameAndKey { get; set; }
        public bool UseSharedAccessUri { get; set; }
        public bool UseSecondaryEndpoint { get; set; }
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// A null argument means a new account, which defaults to key mode with HTTPS on. A
        /// non-null argument must be a StorageAccountInfo, or the cast throws InvalidCastException.
        /// </summary>
        public AccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            var privateInfo = (StorageAccountInfo)accountInfo;
            if (privateInfo != null)
            {
                // A non-empty stored SAS URI takes precedence over name and key, so only one
                // mode's fields are loaded. In key mode the endpoint suffix comes from
                // AdditionalInfo.
                if (!string.IsNullOrEmpty(privateInfo.SharedAccessUri))
                {
                    UseSharedAccessUri = true;
                    SharedAccessUri = privateInfo.SharedAccessUri;
                }
                else
                {
                    UseAccountNameAndKey = true;
                    AccountName = privateInfo.AccountName;
                    AccountKey = privateInfo.AccountKey;
                    Endpoint = privateInfo.AdditionalInfo;
                    UseHttps = privateInfo.UseHttps;
                    UseSecondaryEndpoint = privateInfo.UseSecondaryEndpoint;
                }

                IsReadOnly = privateInfo.IsReadOnly;
                DisplayName = privateInfo.DisplayName;
                GroupName = privateInfo.GroupName;
                DomainName = privateInfo.DomainName;
            }
            else
            {
                UseAccountNameAndKey = true;
                UseHttps = true;
            }
        }

        /// <summary>
        /// Builds a new record rather than updating the one the constructor was given. The factory
        /// is resolved by the Azure Files account type.
        /// </summary>
        public IStorageAccountInfo ToStorageAccountInfo()
        {
            var factory = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.AzureFiles);

            IStorageAccountInfo accountInfo;

            if (UseAccountNameAndKey)
            {
                // The secondary-endpoint flag is set through the concrete type. The endpoint
                // suffix, which may be null, goes back into AdditionalInfo.
                accountInfo = factory.CreateAccountInfo(AccountName.Trim(), AccountKey.Trim(), UseHttps);
                ((StorageAccountInfo)accountInfo).UseSecondaryEndpoint = UseSecondaryEndpoint;
                accountInfo.AdditionalInfo = Endpoint;
            }
            else
            {
                string token = AccountHelper.AdjustSharedToken(SharedAccessUri);
                accountInfo = factory.CreateAccountInfo(token);
            }

            // If the factory returns no record, null is returned unchanged. Otherwise empty
            // display, group and domain names become null.
            if (accountInfo != null)
            {
                accountInfo.IsReadOnly = IsReadOnly;
                accountInfo.DisplayName = string.IsNullOrEmpty(DisplayName) ? null : DisplayName;
                accountInfo.GroupName = string.IsNullOrEmpty(GroupName) ? null : GroupName;
                accountInfo.DomainName = string.IsNullOrEmpty(DomainName) ? null : DomainName;
            }

            return accountInfo;
        }
    }
}
