/*
 * Holds the editable fields of a development storage account and converts them back into an
 * IStorageAccountInfo. With no account info, the constructor supplies a default name and key and
 * leaves the group, read-only and secondary-endpoint fields at their defaults. Otherwise it copies
 * all five fields from the given DevStorageAccountInfo.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal sealed class DevStorageAccountDetailsModel
    {
        #region Public Contructors

        public DevStorageAccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            // This is a direct cast. Null casts to null and takes the default branch, while a
            // non-null info of any other type throws InvalidCastException.
            var info = (DevStorageAccountInfo)accountInfo;
            if (info == null)
            {
                AccountName = "devstoreaccount1";
                AccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
                return;
            }

            AccountName = info.AccountName;
            AccountKey = info.AccountKey;
            GroupName = info.GroupName;
            IsReadOnly = info.IsReadOnly;
            UseSecondaryEndpoint = info.UseSecondaryEndpoint;
        }

        #endregion

        #region Public Properties

        public string AccountName { get; set; }

        public string AccountKey { get; set; }

        public string GroupName { get; set; }

        public bool IsReadOnly { get; set; }

        public bool UseSecondaryEndpoint { get; set; }

        #endregion

        #region Public Methods

        public IStorageAccountInfo ToStorageAccountInfo()
        {
            // The factory registered for AzureDevStorage creates the info. The result is then cast
            // to DevStorageAccountInfo to set the secondary-endpoint flag, so the factory must
            // return that type or the cast throws.
            IStorageAccountInfo accountInfo = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.AzureDevStorage).CreateAccountInfo(AccountName, AccountKey, false);
            ((DevStorageAccountInfo)accountInfo).UseSecondaryEndpoint = UseSecondaryEndpoint;

            accountInfo.IsReadOnly = IsReadOnly;
            accountInfo.GroupName = GroupName;

            return accountInfo;
        }

        #endregion
    }
}
