/*
 * Saves and restores Azure Data Lake sign-in tokens as XML so the user stays signed in between
 * sessions. Persist reads every account/token pair from DataLakeStorage.Auth and writes one
 * Context element per pair, with both tokens encrypted for the current Windows user. UnPersist
 * reads those elements back, matches each one to a configured account through the IoC-resolved
 * IAccountManager, and decrypts the tokens. It then hands the surviving pairs to
 * DataLakeStorage.Auth.SetContexts in a single call. The element and attribute names written by
 * Persist must stay in step with the ones UnPersist reads.
 */
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    /// <summary>
    /// Exported under both the concrete type and IAuthManager, and Shared, so every import gets one
    /// instance; the AccountType metadata lets callers pick this manager for Data Lake accounts.
    /// </summary>
    [Export(typeof(AuthManager))]
    [Export(typeof(IAuthManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportMetadata("AccountType", StorageAccountType.AzureDataLake)]
    public class AuthManager : IAuthManager
    {
        /// <summary>
        /// Returns the configured Data Lake account whose AccountInfo equals the given info, or
        /// null when none matches; callers pass an info built from the account name with the
        /// subscription id in AdditionalInfo.
        /// </summary>
        private static IStorageAccount FindAccount(StorageAccountInfo acc)
        {
            return IoC
                .Resolve<IAccountManager>()
                .Accounts.FirstOrDefault(x => x.Type == StorageAccountType.AzureDataLake && acc.Equals(x.AccountInfo));
        }

        public void Persist(XmlWriter writer)
        {
            foreach (var tuple in DataLakeStorage.Auth.GetContexts())
            {
                var acc = tuple.Item1;
                var context = tuple.Item2;
                // An empty placeholder marks a sign-in in progress: nothing to save yet.
                if (string.IsNullOrEmpty(context.AccessToken) || string.IsNullOrEmpty(context.RefreshToken))
                {
                    continue;
                }

                writer.WriteStartElement("Context");
                writer.WriteAttributeString("AccountName", acc.AccountInfo.AccountName);
                // The subscription id is kept in AdditionalInfo, and UnPersist uses it together
                // with the name to find the account again.
                writer.WriteAttributeString("SubscriptionId", acc.AccountInfo.AdditionalInfo);
                // ProtectedData with CurrentUser scope and no extra entropy means only the same
                // Windows user can decrypt; Base64 turns the encrypted bytes into XML-safe text.
                writer.WriteElementString("AccessToken", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(context.AccessToken), null, DataProtectionScope.CurrentUser)));
                writer.WriteElementString("RefreshToken", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(context.RefreshToken), null, DataProtectionScope.CurrentUser)));
                writer.WriteElementString("Expires", DateTimeHelper.ConvertDateTimeToIsoString(context.ExpiresAtUtc));
                writer.WriteElementString("Tenant", context.TenantId);
                writer.WriteElementString("TokenType", context.TokenType);
                writer.WriteEndElement();
            }
        }

        public void UnPersist(XmlNode node)
        {
            // Results are collected first and applied once at the end, rather than one at a time.
            var tuples = new List<Tuple<IStorageAccount, AuthContext>>();

            var nodes = node.SelectNodes("Context");
            foreach (XmlNode childNode in nodes)
            {
                var accountName = XmlHelper.GetAttributeStringValue(childNode, "AccountName");
                var subscriptionId = XmlHelper.GetAttributeStringValue(childNode, "SubscriptionId");

                // A record without a name or subscription cannot be matched to an account, so it
                // is skipped.
                if (String.IsNullOrEmpty(accountName) || String.IsNullOrEmpty(subscriptionId))
                {
                    continue;
                }

                IStorageAccount acc = FindAccount(new StorageAccountInfo(accountName) { AdditionalInfo = subscriptionId });
                // Tokens for accounts that are no longer configured are dropped.
                if (acc == null)
                {
                    continue;
                }

                var accessToken = XmlHelper.GetNodeStringValue(childNode, "AccessToken");
                var refreshToken = XmlHelper.GetNodeStringValue(childNode, "RefreshToken");
                var expires = XmlHelper.GetNodeDateTimeValue(childNode, "Expires", true);
                var tenant = XmlHelper.GetNodeStringValue(childNode, "Tenant");
                var tokenType = XmlHelper.GetNodeStringValue(childNode, "TokenType");

                // All five values are required; a record missing any of them is ignored, not
                // partly restored.
                if (String.IsNullOrEmpty(accessToken) || String.IsNullOrEmpty(refreshToken)
                    || expires == null || String.IsNullOrEmpty(tenant) || String.IsNullOrEmpty(tokenType))
                {
                    continue;
                }

                // Bad Base64, or data encrypted by another user or machine, makes decoding throw;
                // the empty catch drops only that one record.
                try
                {
                    var context = new AuthContext
                    {
                        AccessToken = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(accessToken), null, DataProtectionScope.CurrentUser)),
                        RefreshToken = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(refreshToken), null, DataProtectionScope.CurrentUser)),
                        ExpiresAtUtc = expires.Value,
                        TenantId = tenant,
                        TokenType = tokenType
                    };

                    tuples.Add(new Tuple<IStorageAccount, AuthContext>(acc, context));
                }
                catch (Exception)
                {
                }
            }

            // With no usable records, SetContexts is not called, so the contexts already in place
            // stay as they were.
            if (tuples.Count > 0)
            {
                DataLakeStorage.Auth.SetContexts(tuples);
            }
        }

        public StorageAccountType AccountType
        {
            get { return StorageAccountType.AzureDataLake; }
        }
    }
}
