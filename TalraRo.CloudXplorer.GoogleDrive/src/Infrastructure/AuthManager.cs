namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using Common;
    using Common.Auth;
    using Common.Helpers;
    using Common.Infrastructure;
    using Common.Storage;

    /// <summary>
    /// Saves and restores the Google Drive sign-in tokens in the program's auth file, one Context
    /// element per account (keyed by its account name), tokens encrypted for the current user.
    /// </summary>
    [Export(typeof(AuthManager))]
    [Export(typeof(IAuthManager))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AuthManager : IAuthManager
    {
        public StorageAccountType AccountType
        {
            get { return StorageAccountType.GoogleDrive; }
        }

        public void Persist(XmlWriter writer)
        {
            foreach (var tuple in GoogleDriveStorage.Auth.GetContexts())
            {
                var context = tuple.Item2;
                // An empty placeholder marks a sign-in in progress: nothing to save yet.
                if (string.IsNullOrEmpty(context.AccessToken) || string.IsNullOrEmpty(context.RefreshToken))
                {
                    continue;
                }

                writer.WriteStartElement("Context");
                writer.WriteAttributeString("AccountName", tuple.Item1.AccountInfo.AccountName);
                writer.WriteElementString("AccessToken", Protect(context.AccessToken));
                writer.WriteElementString("RefreshToken", Protect(context.RefreshToken));
                writer.WriteElementString("Expires", DateTimeHelper.ConvertDateTimeToIsoString(context.ExpiresAtUtc));
                writer.WriteElementString("TokenType", context.TokenType);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Entries that are incomplete, match no Google Drive account or fail to decrypt are
        /// dropped; the user then signs in again.
        /// </summary>
        public void UnPersist(XmlNode node)
        {
            var tuples = new List<Tuple<IStorageAccount, AuthContext>>();
            foreach (XmlNode childNode in node.SelectNodes("Context"))
            {
                var accountName = XmlHelper.GetAttributeStringValue(childNode, "AccountName");
                var accessToken = XmlHelper.GetNodeStringValue(childNode, "AccessToken");
                var refreshToken = XmlHelper.GetNodeStringValue(childNode, "RefreshToken");
                var expires = XmlHelper.GetNodeDateTimeValue(childNode, "Expires", true);
                var tokenType = XmlHelper.GetNodeStringValue(childNode, "TokenType");
                if (string.IsNullOrEmpty(accountName) || string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(refreshToken)
                    || expires == null || string.IsNullOrEmpty(tokenType))
                {
                    continue;
                }

                var info = new StorageAccountInfo(accountName);
                var account = IoC.Resolve<IAccountManager>().Accounts
                    .FirstOrDefault(x => x.Type == StorageAccountType.GoogleDrive && info.Equals(x.AccountInfo));
                if (account == null)
                {
                    continue;
                }

                try
                {
                    tuples.Add(new Tuple<IStorageAccount, AuthContext>(account, new AuthContext
                    {
                        AccessToken = Unprotect(accessToken),
                        RefreshToken = Unprotect(refreshToken),
                        ExpiresAtUtc = expires.Value,
                        TokenType = tokenType,
                    }));
                }
                catch (Exception)
                {
                }
            }

            if (tuples.Count > 0)
            {
                GoogleDriveStorage.Auth.SetContexts(tuples);
            }
        }

        private static string Protect(string value)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
        }

        private static string Unprotect(string value)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
        }
    }
}
