/*
 * The host selects this exported factory by its AccountType metadata to create account settings
 * objects, and XML loading is passed on to GsStorageAccountInfo.Load.
 */
using System.ComponentModel.Composition;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleStorage
{
	[Export(typeof(IStorageAccountInfoFactory))]
	[ExportMetadata("AccountType", StorageAccountType.GoogleStorage)]

	public class GsStorageAccountInfoFactory : IStorageAccountInfoFactory
	{
		public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
		{
			return null;
		}

		public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
		{
			// Each account is created with UseHttps true, whatever useHttps is passed.
			return new GsStorageAccountInfo(accountName, accountKey) { UseHttps = true };
		}

		public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
		{
			return GsStorageAccountInfo.Load(element, decrypt, userScope);
		}
	}
}
