using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml.Linq;

namespace TalraRo.CloudXplorer.Common.Storage
{
	public interface IStorageAccount
	{
		IStorageAccountInfo AccountInfo { get; }

		StorageAccountType Type { get; }

		string DisplayName { get; }

		string ExtendedDisplayName { get; }

		string GroupName { get; }

		bool IsReadOnly { get; }
	}

	public interface IStorageAccountInfo : ICloneable, ISerializable
	{
		string AccountName { get; }

		string AccountKey { get; set; }

		bool UseHttps { get; set; }

		string DomainName { get; set; }

		Uri BaseUri { get; }

		string DisplayName { get; set; }

		string GroupName { get; set; }

		string AdditionalInfo { get; set; }

		bool IsReadOnly { get; set; }

		void Assign(IStorageAccountInfo info);

		string ToQualifiedString();

		/// <summary>Writes the account into its accounts.xml element.</summary>
		void Save(XElement element, bool encrypt, bool userScope);
	}

	/// <summary>Exported per provider with [ExportMetadata("AccountType", ...)].</summary>
	public interface IStorageAccountInfoFactory
	{
		IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope);

		IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps);

		IStorageAccountInfo CreateAccountInfo(string sharedAccessUri);
	}

	/// <summary>Exported per provider; shows the account dialog (a null account makes a new one).</summary>
	public interface IStorageAccountManager
	{
		StorageAccountType AccountType { get; }

		string DisplayName { get; }

		StorageAccount ShowProperties(IWin32Window owner, StorageAccount account);
	}

	/// <summary>Exported per provider; builds the items of its accounts.</summary>
	public interface ICloudItemFactory
	{
		ICloudAccountItem CreateAccountItem(IStorageAccount account);

		ICloudItem CreateItem(object item);

		ICloudContainerItem CreateContainerItem(IStorageAccount account, string name);

		ICloudFolderItem CreateFolderItem(IStorageAccount account, string name, string prefix);
	}
}
