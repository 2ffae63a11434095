/*
 * Saves and restores the token contexts of CloudDrive accounts as XML. Persist takes each cached
 * account and context from CloudDriveStorage.Auth, encrypts both tokens for the current Windows
 * user, and writes one Context element per account. UnPersist reads those elements back and
 * matches each name to a registered account. It then decrypts the tokens and passes the rebuilt
 * list to SetContexts.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using TalraRo.CloudXplorer.Common.Auth;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using System.Collections.Generic;
using TalraRo.CloudXplorer.CloudDrive.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;


namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
	/// <summary>
	/// Exported under both the concrete and the interface type as one shared instance; the
	/// AccountType metadata lets importers pick this manager for CloudDrive accounts.
	/// </summary>
	[Export(typeof(AuthManager))]
	[Export(typeof(IAuthManager))]
	[PartCreationPolicy(CreationPolicy.Shared)]
    [ExportMetadata("AccountType", StorageAccountType.CloudDrive)]
    public class AuthManager : IAuthManager
	{
		public void Persist(XmlWriter writer)
		{
			var contexts = CloudDriveStorage.Auth.GetContexts();

			foreach (var item in contexts)
			{
				var account = item.Item1;
				var context = item.Item2;
				// An empty placeholder marks a sign-in in progress: nothing to save yet.
				if (string.IsNullOrEmpty(context.AccessToken) || string.IsNullOrEmpty(context.RefreshToken))
				{
					continue;
				}

				writer.WriteStartElement("Context");
				writer.WriteAttributeString("AccountName", account.AccountInfo.AccountName);
				// DPAPI with no extra entropy and CurrentUser scope: only the same Windows user
				// can decrypt these values, and UnPersist must unprotect with the same settings.
				writer.WriteElementString("AccessToken", Convert.ToBase64String(
														ProtectedData.Protect(
															Encoding.UTF8.GetBytes(context.AccessToken),
															null,
															DataProtectionScope.CurrentUser)));
				writer.WriteElementString("RefreshToken", Convert.ToBase64String(
														ProtectedData.Protect(
															Encoding.UTF8.GetBytes(context.RefreshToken),
															null,
															DataProtectionScope.CurrentUser)));
				// Written as an ISO string so that GetNodeDateTimeValue in UnPersist can parse it
				// back.
				writer.WriteElementString("Expires", DateTimeHelper.ConvertDateTimeToIsoString(context.ExpiresAtUtc));
				writer.WriteEndElement();
			}
		}

        /// <summary>
        /// Returns the first CloudDrive account whose AccountInfo equals the one given, or null
        /// when none matches.
        /// </summary>
        static IStorageAccount FindAccount(StorageAccountInfo acc)
        {
            return IoC.Resolve<IAccountManager>().Accounts.FirstOrDefault(
                x => x.Type == StorageAccountType.CloudDrive && acc.Equals(x.AccountInfo));
        }

        public void UnPersist(XmlNode node)
		{
			var contexts = new List<Tuple<IStorageAccount, AuthContext>>();

			foreach (XmlNode n in node.SelectNodes("Context"))
			{
				string accountName = XmlHelper.GetAttributeStringValue(n, "AccountName");
				if (!string.IsNullOrEmpty(accountName))
				{
					// A saved context whose account is no longer registered gets null here and is
					// dropped.
					var account = FindAccount(new StorageAccountInfo(accountName));
					if (account != null)
					{
						string encryptedAccessToken = XmlHelper.GetNodeStringValue(n, "AccessToken");
						string encryptedRefreshToken = XmlHelper.GetNodeStringValue(n, "RefreshToken");
						var expires = XmlHelper.GetNodeDateTimeValue(n, "Expires", true);

						// An element missing either token or a parseable expiry is skipped rather
						// than restored half-filled.
						if (string.IsNullOrEmpty(encryptedAccessToken)
							|| string.IsNullOrEmpty(encryptedRefreshToken)
							|| expires == null)
						{
							continue;
						}
						// A bad base64 string or data that the current user cannot unprotect
						// throws here; the empty catch drops only that entry, and the other
						// entries still load.
						try
						{
							var context = new AuthContext
											{
												AccessToken = Encoding.UTF8.GetString(ProtectedData.Unprotect(
													Convert.FromBase64String(encryptedAccessToken), null,
													DataProtectionScope.CurrentUser)),
												RefreshToken = Encoding.UTF8.GetString(ProtectedData.Unprotect(
													Convert.FromBase64String(encryptedRefreshToken), null,
													DataProtectionScope.CurrentUser)),
												ExpiresAtUtc = expires.Value
											};
							contexts.Add(new Tuple<IStorageAccount, AuthContext>(account, context));
						}
						catch (Exception)
						{
						}
					}
				}
			}

			// SetContexts is called only when at least one entry was restored.
			if (contexts.Count > 0)
			{
				CloudDriveStorage.Auth.SetContexts(contexts);
			}
		}

		public StorageAccountType AccountType
		{
			// Matches the AccountType export metadata on the class.
			get { return StorageAccountType.CloudDrive; }
		}
	}
}
