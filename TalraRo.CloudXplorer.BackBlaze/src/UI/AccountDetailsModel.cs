/*
 * Plain holder for the fields edited in the account dialog. It is filled from existing account
 * info and turned back into new account info.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
	internal class AccountDetailsModel
	{
		public string AccountName { get; set; }
		public string AccountKey { get; set; }
		public string DisplayName { get; set; }
		public string GroupName { get; set; }
		public bool IsReadOnly { get; set; }

		public AccountDetailsModel(IStorageAccountInfo accountInfo)
		{
			// A null argument leaves every field at its default, so a new account starts blank and
			// not read-only.
			var accInfo = (StorageAccountInfo)accountInfo;

			if (accInfo != null)
			{
				AccountName = accInfo.AccountName;
				AccountKey = accInfo.AccountKey;
				DisplayName = accInfo.DisplayName;
				GroupName = accInfo.GroupName;
				IsReadOnly = accInfo.IsReadOnly;
			}
		}

		public IStorageAccountInfo ToStorageAccountInfo()
		{
			// The factory registered for BackBlaze builds the result. HTTPS is always requested.
			var result = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.BackBlaze).CreateAccountInfo(AccountName, AccountKey, true);
			result.IsReadOnly = IsReadOnly;

			// A blank display or group name is left unset on the result instead of being copied.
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
