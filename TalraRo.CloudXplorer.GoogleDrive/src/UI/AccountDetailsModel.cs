/*
 * Holds the editable fields of one account for the details dialog and turns them back into account
 * info.
 */
namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Common.Infrastructure;

    internal class AccountDetailsModel
    {
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public string GroupName { get; set; }
        public bool IsReadOnly { get; set; }

        #region Ctor

        /// <summary>
        /// A null accountInfo leaves every field at its default. A non-null one must be a
        /// StorageAccountInfo for the cast to succeed.
        /// </summary>
        public AccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            StorageAccountInfo info = (StorageAccountInfo)accountInfo;
            if (info != null)
            {
                this.AccountName = info.AccountName;
                this.DisplayName = info.DisplayName;
                this.GroupName = info.GroupName;
                this.IsReadOnly = info.IsReadOnly;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Builds fresh info through the factory resolved for GoogleDrive, with HTTPS on. A new
        /// account without a name gets a GUID name. Blank or whitespace-only display and group
        /// names are left unset, so a display name of "  " falls back to the account name in
        /// ToString.
        /// </summary>
        public IStorageAccountInfo ToStorageAccountInfo()
        {
            IStorageAccountInfoFactory accountInfoFactory = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.GoogleDrive);
            IStorageAccountInfo info = accountInfoFactory.CreateAccountInfo(AccountName ?? System.Guid.NewGuid().ToString(), null, true);
            info.IsReadOnly = this.IsReadOnly;

            if (!string.IsNullOrWhiteSpace(this.DisplayName))
            {
                info.DisplayName = this.DisplayName;
            }

            if (!string.IsNullOrWhiteSpace(this.GroupName))
            {
                info.GroupName = this.GroupName;
            }

            return info;
        }

        #endregion
    }
}
