/*
 * View model for the account dialog. The constructor copies fields from an existing
 * GsStorageAccountInfo, or leaves them empty when given null. ToStorageAccountInfo builds a new
 * account through the factory registered for GoogleStorage. The project id is stored in
 * AdditionalInfo.
 */
namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	using TalraRo.CloudXplorer.Common;
	using TalraRo.CloudXplorer.Common.Infrastructure;
	using TalraRo.CloudXplorer.Common.Storage;

	internal class AccountDetailsModel
	{
		#region Public Properties
		
		public string DisplayName { get; set; }

		public string GroupName { get; set; }

		public string ProjectId { get; set; }

		/// <summary>The secret that signs the object URLs (GsObject.GetPresignedUrl).</summary>
		public string AccountKey { get; set; }

		public bool IsReadOnly { get; set; }

		#endregion
		#region Constructors

		public AccountDetailsModel(IStorageAccountInfo accountInfo)
		{
			// Any other account type throws InvalidCastException. A null argument gives an empty
			// model for a new account.
			var info = (GsStorageAccountInfo)accountInfo;
			if (info != null)
			{
				DisplayName = info.DisplayName;
				GroupName = info.GroupName;
				ProjectId = info.AdditionalInfo;
				AccountKey = info.AccountKey;
				IsReadOnly = info.IsReadOnly;
			}
		}

		#endregion
		#region Public Methods

		public IStorageAccountInfo ToStorageAccountInfo()
		{
			// An empty key is passed as null.
			var info = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.GoogleStorage)
											.CreateAccountInfo(ProjectId, string.IsNullOrEmpty(AccountKey) ? null : AccountKey, true);
			info.IsReadOnly = IsReadOnly;
			info.AdditionalInfo = ProjectId;
			// A blank display or group name keeps the value set by the factory.
			if (!string.IsNullOrWhiteSpace(DisplayName))
				info.DisplayName = DisplayName;
			if (!string.IsNullOrWhiteSpace(GroupName))
				info.GroupName = GroupName;
			return info;
		}
		
		#endregion
	}
}
