using System.Xml.Linq;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze
{
	/// <summary>
	/// Factory creating Backblaze B2 storage account info objects.
	/// </summary>
	[Export(typeof(IStorageAccountInfoFactory))]
	[ExportMetadata("AccountType", StorageAccountType.BackBlaze)]
	public class StorageAccountInfoFactory : IStorageAccountInfoFactory
	{
		/// <summary>
		/// Create an account info instance.
		/// </summary>
		/// <param name="sharedAccessUri">The shared access URI.</param>
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sharedAccessUri")]
		public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri)
		{
			// This overload always returns null, so callers must handle null for shared access
			// URIs.
			return null;
		}

		/// <summary>
		/// Creates an account info instance given an account name, an account key and flag indicating whether HTTPS is
		/// to be used.
		/// </summary>
		/// <param name="accountName">An account name.</param>
		/// <param name="accountKey">An account key.</param>
		/// <param name="useHttps">
		/// <see langword="true"/> if HTTPS is to be used; otherwise, <see langword="false"/>.
		/// </param>
		/// <returns>An account instance.</returns>
		public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps)
		{
			// useHttps is not passed on, because the constructor always sets UseHttps to true.
			// Throws ArgumentNullException for a null or empty name.
			return new StorageAccountInfo(accountName, accountKey);
		}

		/// <summary>
		/// Returns null when the element lacks a non-empty Name or Key.
		/// </summary>
		public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope)
		{
			return StorageAccountInfo.Load(element, decrypt, userScope);
		}
	}
}
