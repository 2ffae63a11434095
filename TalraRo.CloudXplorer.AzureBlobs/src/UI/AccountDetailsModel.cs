/*
 * Holds the editable fields of an Azure Blob account and converts between them and
 * IStorageAccountInfo. The constructor fills the fields from an existing StorageAccountInfo or
 * sets defaults for a new account, the form edits them, and ToStorageAccountInfo builds a new
 * account object through a factory resolved from IoC.
 */
using System;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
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

        public AccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            // Only a StorageAccountInfo is read; null or any other implementation gets the
            // new-account defaults of name/key mode with HTTPS. A non-empty SharedAccessUri
            // selects SAS mode and leaves the name, key and endpoint unset.
            if (accountInfo is StorageAccountInfo oriInfo)
            {
                // Initialize existing info
                if (!string.IsNullOrEmpty(oriInfo.SharedAccessUri))
                {
                    UseSharedAccessUri = true;
                    SharedAccessUri = oriInfo.SharedAccessUri;
                }
                else
                {
                    UseAccountNameAndKey = true;
                    AccountName = oriInfo.AccountName;
                    AccountKey = oriInfo.AccountKey;
                    Endpoint = oriInfo.AdditionalInfo;
                    UseHttps = oriInfo.UseHttps;
                    UseSecondaryEndpoint = oriInfo.UseSecondaryEndpoint;
                }
                IsReadOnly = oriInfo.IsReadOnly;
                DisplayName = oriInfo.DisplayName;
                GroupName = oriInfo.GroupName;
                DomainName = oriInfo.DomainName;
            }
            else
            {
                // Initialize new account model
                UseAccountNameAndKey = true;
                UseHttps = true;
            }
        }

        public IStorageAccountInfo ToStorageAccountInfo()
        {
            IStorageAccountInfo info;

            // The factory is looked up by the AzureBlobs account type, and its two
            // CreateAccountInfo overloads build the name/key and SAS variants.
            var infoFactory = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.AzureBlobs);

            if (UseAccountNameAndKey)
            {
                info = infoFactory.CreateAccountInfo(AccountName.Trim(), AccountKey.Trim(), UseHttps);
                ((StorageAccountInfo)info).UseSecondaryEndpoint = this.UseSecondaryEndpoint;
                // The endpoint suffix travels in AdditionalInfo, which is the property the
                // constructor reads back into Endpoint.
                info.AdditionalInfo = this.Endpoint;

            }
            else
            {
                var sharedToken = AzureBlobs.Helpers.AccountHelper.AdjustSharedToken(SharedAccessUri);

                info = infoFactory.CreateAccountInfo(sharedToken);
            }

            if (info != null)
            {
                info.IsReadOnly = IsReadOnly;
                // Blank strings are stored as null so an unset field is saved as absent rather
                // than empty.
                info.DisplayName = string.IsNullOrEmpty(DisplayName) ? null : DisplayName;
                info.GroupName = string.IsNullOrEmpty(GroupName) ? null : GroupName;
                info.DomainName = string.IsNullOrEmpty(DomainName) ? null : DomainName;
            }

            return info;
        }
    }
}
