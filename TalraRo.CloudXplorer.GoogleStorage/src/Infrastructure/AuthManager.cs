/*
 * Saves and restores Google Storage sign-in tokens across sessions as XML. Persist walks the
 * contexts returned by GsStorage.Auth.GetContexts and writes one Context element per account. Each
 * element holds both tokens, encrypted with Windows DPAPI for the current user and Base64-encoded,
 * plus the expiry and token type. UnPersist reads those elements back, matches each to a
 * configured account by project ID and decrypts the tokens. It then passes all surviving pairs to
 * GsStorage.Auth.SetContexts in one call. The class is a shared MEF export tagged with the Google
 * Storage account type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
	[Export(typeof(AuthManager))]
	[Export(typeof(IAuthManager))]
	[ExportMetadata("AccountType", StorageAccountType.GoogleStorage)]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class AuthManager : IAuthManager
	{
		public void Persist(System.Xml.XmlWriter writer)
		{
			foreach (var item in GsStorage.Auth.GetContexts())
            {
                var account = item.Item1;
                var context = item.Item2;
                // An empty placeholder marks a sign-in in progress: nothing to save yet.
                if (string.IsNullOrEmpty(context.AccessToken) || string.IsNullOrEmpty(context.RefreshToken))
                {
                    continue;
                }

                writer.WriteStartElement("Context");
                // The project ID kept in AccountInfo.AdditionalInfo is the only key UnPersist has
                // for finding the account again.
                writer.WriteAttributeString("ProjectId", account.AccountInfo.AdditionalInfo);

                // CurrentUser scope with no extra entropy means only the same Windows user can
                // decrypt these values; UnPersist must use the same scope and null entropy.
                writer.WriteElementString("AccessToken",
                    Convert.ToBase64String(
                        System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(context.AccessToken), 
                                        null, 
                                        System.Security.Cryptography.DataProtectionScope.CurrentUser)));
                writer.WriteElementString("RefreshToken",
                    Convert.ToBase64String(
                        System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(context.RefreshToken),
                                        null,
                                        System.Security.Cryptography.DataProtectionScope.CurrentUser)));
                // Written as an ISO string so that UnPersist can parse it back with
                // GetNodeDateTimeValue.
                writer.WriteElementString("Expires", DateTimeHelper.ConvertDateTimeToIsoString(context.ExpiresAtUtc));
                writer.WriteElementString("TokenType", context.TokenType);

                writer.WriteEndElement();
            }
		}

		/// <summary>
		/// Returns the first configured Google Storage account whose AccountInfo equals the given
		/// one, or null if none matches; the match depends on GsStorageAccountInfo's Equals.
		/// </summary>
		private static IStorageAccount FindAccount(GsStorageAccountInfo acc)
		{
			return IoC.Resolve<IAccountManager>()
						.Accounts
						.FirstOrDefault(x => x.Type == StorageAccountType.GoogleStorage && acc.Equals(x.AccountInfo));
		}

		public void UnPersist(XmlNode node)
		{
            var items = new List<Tuple<IStorageAccount, AuthContext>>();

			foreach (XmlNode contextNode in node.SelectNodes("Context"))
            {
                var projectId = XmlHelper.GetAttributeStringValue(contextNode, "ProjectId");
                if (!string.IsNullOrEmpty(projectId))
                {
                    // The lookup info is rebuilt from the saved project ID alone, with
                    // AdditionalInfo set to it as Persist read it; a context for an account that
                    // no longer exists is skipped.
                    var account = FindAccount(new GsStorageAccountInfo(projectId){ AdditionalInfo = projectId });
                    if (account != null)
					{
						var accessToken = XmlHelper.GetNodeStringValue(contextNode, "AccessToken");
						var refreshToken = XmlHelper.GetNodeStringValue(contextNode, "RefreshToken");

						var refreshExpiresAt = XmlHelper.GetNodeDateTimeValue(contextNode, "Expires", true);

						var tokenType = XmlHelper.GetNodeStringValue(contextNode, "TokenType");

						// A context missing any of the four values is dropped without error, so
						// that account goes through sign-in again when its context is next
						// requested.
						if (!string.IsNullOrEmpty(accessToken) && 
                            !string.IsNullOrEmpty(refreshToken) && 
                            refreshExpiresAt.HasValue && 
                            !string.IsNullOrEmpty(tokenType))
						{
							// A value that fails Base64 decoding or DPAPI decryption, for example
							// one written by another Windows user, lands in the catch and only
							// that context is lost.
							try
							{
								var context = new AuthContext
								{
									AccessToken = System.Text.Encoding.UTF8.GetString(
													System.Security.Cryptography.ProtectedData.Unprotect(
														Convert.FromBase64String(accessToken),
														null, 
														System.Security.Cryptography.DataProtectionScope.CurrentUser)),
									RefreshToken = System.Text.Encoding.UTF8.GetString(
                                                        System.Security.Cryptography.ProtectedData.Unprotect(
                                                            Convert.FromBase64String(refreshToken),
															null, 
															System.Security.Cryptography.DataProtectionScope.CurrentUser)),
									ExpiresAtUtc = refreshExpiresAt.Value,
									TokenType = tokenType,
								};

								items.Add(new Tuple<IStorageAccount, AuthContext>(account, context));
							}
							catch (Exception)
							{
								// Ignore token that can't be decrypted, force to re-authenticate.
							}
						
						}
					}
				}
			}

			// SetContexts is called only when at least one context was restored.
			if (items.Count > 0)
			{
				GsStorage.Auth.SetContexts(items);
			}
		}

		/// <summary>
		/// Matches the AccountType export metadata, so the host can pair this manager with Google
		/// Storage accounts.
		/// </summary>
		public StorageAccountType AccountType
		{
			get { return StorageAccountType.GoogleStorage; }
		}
	}
}
