/*
 * Holds the editable fields of an account form and converts them to and from storage account info.
 * The constructor picks shared-access-URI mode when the existing info has a URI, and name-and-key
 * mode otherwise. Null or unrelated info types default to name-and-key mode with HTTPS.
 * ToStorageAccountInfo builds new info through the Windows Azure factory resolved from IoC, and
 * filters a shared access URI through AccountHelper.AdjustSharedToken.
 */
using System;
using System.ComponentModel;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class AccountDetailsModel
    {
        #region Properties
        public string AccountName { get; set; }

        public string AccountKey { get; set; }

        public string Endpoint { get; set; }

        public bool UseHttps { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }

        public string SharedAccessUri { get; set; }

        public bool UseAccountNameAndKey { get; set; }

        public bool UseSharedAccessUri { get; set; }

        public bool UseSecondaryEndpoint { get; set; }
        #endregion

        #region Constructors
        public AccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            // A null argument or a non-StorageAccountInfo type fails this cast test and takes the
            // defaults branch.
            var storageAccountInfo = accountInfo as StorageAccountInfo;
            if (storageAccountInfo != null)
            {
                if (!string.IsNullOrEmpty(storageAccountInfo.SharedAccessUri))
                {
                    UseSharedAccessUri = true;
                    SharedAccessUri = storageAccountInfo.SharedAccessUri;
                }
                else
                {
                    UseAccountNameAndKey = true;
                    AccountName = storageAccountInfo.AccountName;
                    AccountKey = storageAccountInfo.AccountKey;
                    // The custom endpoint is carried in AdditionalInfo and is written back there
                    // by ToStorageAccountInfo.
                    Endpoint = storageAccountInfo.AdditionalInfo;
                    UseHttps = storageAccountInfo.UseHttps;
                    UseSecondaryEndpoint = storageAccountInfo.UseSecondaryEndpoint;
                }

                DisplayName = storageAccountInfo.DisplayName;
                GroupName = storageAccountInfo.GroupName;
            }
            else
            {
                UseAccountNameAndKey = true;
                UseHttps = true;
            }
        }
        #endregion

        #region Methods
        public IStorageAccountInfo ToStorageAccountInfo()
        {
            IStorageAccountInfo accountInfo;
            var factory = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.WindowsAzure);

            // Only UseAccountNameAndKey is tested here, so when it is false the shared-access
            // branch runs whatever UseSharedAccessUri says.
            if (UseAccountNameAndKey)
            {
                // AccountName and AccountKey must be non-null in this mode because both are
                // trimmed.
                accountInfo = factory.CreateAccountInfo(AccountName.Trim(), AccountKey.Trim(), UseHttps);
                ((StorageAccountInfo) accountInfo).UseSecondaryEndpoint = UseSecondaryEndpoint;
                accountInfo.AdditionalInfo = Endpoint;
            }
            else
            {
                var sharedAccessUri = AccountHelper.AdjustSharedToken(SharedAccessUri.Trim());
                accountInfo = factory.CreateAccountInfo(sharedAccessUri);
            }

            // Blank display or group names leave whatever values the factory set.
            if (!string.IsNullOrWhiteSpace(DisplayName))
            {
                accountInfo.DisplayName = DisplayName.Trim();
            }

            if (!string.IsNullOrWhiteSpace(GroupName))
            {
                accountInfo.GroupName = GroupName.Trim();
            }

            return accountInfo;
        }
        #endregion
    }
}
