/*
 * Saves and restores OneDrive sign-in tokens in an XML settings document. Persist takes the
 * account/context pairs held by OneDriveStorage.Auth and writes one Context element per account.
 * Each element holds the account name, both tokens encrypted with DPAPI for the current Windows
 * user and base64-encoded, and the expiry as an ISO string. UnPersist reads these elements back
 * and matches each name to an account already known to the account manager. It decrypts the tokens
 * and passes everything it loaded to OneDriveStorage.Auth.SetContexts in one call. Accounts must
 * be loaded before UnPersist runs, or no entry can be matched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    /// <summary>
    /// Exported as both the concrete type and the interface, as one shared instance, and tagged
    /// with the OneDrive account type so consumers can choose a manager by account type.
    /// </summary>
    [Export(typeof(AuthManager))]
    [Export(typeof(IAuthManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportMetadata("AccountType", StorageAccountType.OneDrive)]
    public class AuthManager : IAuthManager
    {
        public StorageAccountType AccountType
        {
            get { return StorageAccountType.OneDrive; }
        }

        /// <summary>
        /// Returns the first configured OneDrive account whose AccountInfo equals acc under acc's
        /// Equals, or null when none does.
        /// </summary>
        private static IStorageAccount FindAccount(OneDriveStorageAccountInfo acc)
        {
            return IoC.Resolve<IAccountManager>().Accounts
                .FirstOrDefault(x => 
                    x.Type == StorageAccountType.OneDrive &&
                    acc.Equals(x.AccountInfo));
        }

        public void Persist(XmlWriter writer)
        {
            var contexts = OneDriveStorage.Auth.GetContexts();

            foreach (var x in contexts)
            {
                var account = x.Item1;
                var context = x.Item2;
                // An empty placeholder marks a sign-in in progress: nothing to save yet.
                if (string.IsNullOrEmpty(context.AccessToken) || string.IsNullOrEmpty(context.RefreshToken))
                {
                    continue;
                }

                writer.WriteStartElement("Context");
                writer.WriteAttributeString("AccountName", account.AccountInfo.AccountName);

                // Token text is UTF-8 encoded, encrypted under CurrentUser scope with no extra
                // entropy, then base64-encoded so it fits in element text; UnPersist undoes these
                // steps in reverse order.
                writer.WriteElementString("AccessToken", Convert.ToBase64String(
                    ProtectedData.Protect(Encoding.UTF8.GetBytes(context.AccessToken), null, DataProtectionScope.CurrentUser)));
                writer.WriteElementString("RefreshToken", Convert.ToBase64String(
                    ProtectedData.Protect(Encoding.UTF8.GetBytes(context.RefreshToken), null, DataProtectionScope.CurrentUser)));
                writer.WriteElementString("Expires", DateTimeHelper.ConvertDateTimeToIsoString(context.ExpiresAtUtc));

                writer.WriteEndElement();
            }
        }

        public void UnPersist(XmlNode node)
        {
            // Entries are collected here and applied once at the end, so a document with no usable
            // entries leaves the current contexts untouched.
            var loadedContexts = new List<Tuple<IStorageAccount, AuthContext>>();

            foreach (XmlNode contextNode in node.SelectNodes("Context"))
            {
                var accountName = contextNode.GetAttributeStringValue("AccountName");
                if (string.IsNullOrEmpty(accountName)) continue;
                var acc = new OneDriveStorageAccountInfo(accountName);

                // A saved account that is no longer configured is skipped, along with its tokens.
                var account = FindAccount(acc);
                if (account == null) continue;

                var accessTokenStr = contextNode.GetNodeStringValue("AccessToken");
                var refreshTokenStr = contextNode.GetNodeStringValue("RefreshToken");
                var expiresStr = contextNode.GetNodeDateTimeValue("Expires", true);

                // An entry missing either token or a readable expiry is dropped.
                if (
                    string.IsNullOrEmpty(accessTokenStr) || 
                    string.IsNullOrEmpty(refreshTokenStr) ||
                    !expiresStr.HasValue) continue;

                // A base64 or decryption failure, such as data written under another Windows user,
                // drops only this entry while the remaining entries still load.
                try
                {
                    var context = new AuthContext
                                      {
                                          AccessToken = Encoding.UTF8.GetString(
                                              ProtectedData.Unprotect(Convert.FromBase64String(accessTokenStr), null, DataProtectionScope.CurrentUser)),
                                          RefreshToken = Encoding.UTF8.GetString(
                                              ProtectedData.Unprotect(Convert.FromBase64String(refreshTokenStr), null, DataProtectionScope.CurrentUser)),
                                          ExpiresAtUtc = expiresStr.Value,
                                      };

                    loadedContexts.Add(new Tuple<IStorageAccount, AuthContext>(account, context));
                }
                catch (Exception)
                {
                }
            }

            // SetContexts is called only when at least one entry loaded, so an empty or fully
            // unreadable section does not replace existing contexts.
            if (loadedContexts.Count > 0)
            {
                OneDriveStorage.Auth.SetContexts(loadedContexts);
            }
        }
    }
}
