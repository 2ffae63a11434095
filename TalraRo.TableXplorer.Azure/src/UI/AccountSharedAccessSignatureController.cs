/*
 * Builds an account shared access URL for the Table service from the settings in the model. It
 * collects the times, permissions, resource types, IP restriction and protocol into a policy. It
 * then signs that policy with the account name and key through CloudStorageAccount, appends an
 * optional api-version, and prefixes the token with the account's table endpoint URL.
 */
using System;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class AccountSharedAccessSignatureController
    {
        #region Properties
        public AccountSharedAccessSignatureModel Model { get; set; }
        #endregion

        #region Constructors
        public AccountSharedAccessSignatureController(IStorageAccount account)
        {
            Model = new AccountSharedAccessSignatureModel(account);
        }
        #endregion

        #region Methods
        public string CreateSignature()
        {
            var policy = new SharedAccessAccountPolicy();

            if (Model.StartTime.HasValue)
            {
                // Times are converted to UTC before signing. The start time is optional, but an
                // expiry time is always set.
                policy.SharedAccessStartTime = (DateTimeOffset)Model.StartTime.Value.ToUniversalTime();
            }
            
            policy.SharedAccessExpiryTime = (DateTimeOffset)Model.ExpiryTime.ToUniversalTime();

            if (Model.ReadAccess)
            {
                // Each flag is combined by bitwise OR, starting from no permissions; choosing read
                // and list gives Read|List.
                policy.Permissions |= SharedAccessAccountPermissions.Read;
            }

            if (Model.WriteAccess)
            {
                policy.Permissions |= SharedAccessAccountPermissions.Write;
            }

            if (Model.DeleteAccess)
            {
                policy.Permissions |= SharedAccessAccountPermissions.Delete;
            }

            if (Model.ListAccess)
            {
                policy.Permissions |= SharedAccessAccountPermissions.List;
            }

            if (Model.CreateAccess)
            {
                policy.Permissions |= SharedAccessAccountPermissions.Create;
            }

            if (Model.AddAccess)
            {
                policy.Permissions |= SharedAccessAccountPermissions.Add;
            }

            // Services is fixed to Table, so the token never covers blob, queue or file services.
            policy.Services = SharedAccessAccountServices.Table;

            if (Model.ObjectResource)
            {
                policy.ResourceTypes |= SharedAccessAccountResourceTypes.Object;
            }

            if (Model.ContainerResource)
            {
                policy.ResourceTypes |= SharedAccessAccountResourceTypes.Container;
            }

            if (Model.ServiceResource)
            {
                policy.ResourceTypes |= SharedAccessAccountResourceTypes.Service;
            }

            // create signature token from account key
            var accountInfo = Model.Account.AccountInfo;
            // Signing requires the account key, so this only works for accounts that store a name
            // and key.
            var credentials = new StorageCredentials(accountInfo.AccountName, accountInfo.AccountKey);

            // If only the upper address is given, it becomes a single-address restriction. Only a
            // lower address gives a single address, both give a range, and neither leaves the IP
            // unrestricted.
            if (string.IsNullOrEmpty(Model.IpAddressFrom))
            {
                policy.IPAddressOrRange = string.IsNullOrEmpty(Model.IpAddressTo)
                    ? null
                    : new IPAddressOrRange(Model.IpAddressTo);
            }
            else
            {
                policy.IPAddressOrRange = string.IsNullOrEmpty(Model.IpAddressTo)
                    ? new IPAddressOrRange(Model.IpAddressFrom)
                    : new IPAddressOrRange(Model.IpAddressFrom, Model.IpAddressTo);
            }

            // A null Protocols value leaves the protocol unrestricted in the token.
            policy.Protocols = Model.IsHttpsOnly ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?) null;

            var signatureToken = new CloudStorageAccount(credentials, accountInfo.UseHttps).GetSharedAccessSignature(policy);

            // The leading '?' is removed so the token can follow the "/?" added at the end.
            signatureToken = signatureToken.TrimStart('?');

            if (!string.IsNullOrEmpty(Model.ApiVersion))
            {
                signatureToken += "&api-version=" + Model.ApiVersion;
            }

            // construct resource Uri
            string baseUri;

            if (string.IsNullOrEmpty(accountInfo.AdditionalInfo))
            {
                baseUri = string.Format("{0}{1}.{2}", (accountInfo.UseHttps || Model.IsHttpsOnly ? "https://" : "http://"), accountInfo.AccountName, "table.core.windows.net");
            }
            else
            {
                baseUri = string.Format(
                    "{0}{1}.{2}.{3}", (accountInfo.UseHttps || Model.IsHttpsOnly ? "https://" : "http://"),
                    accountInfo.AccountName, "table", accountInfo.AdditionalInfo);
            }

            return baseUri + "/?"+ signatureToken;
        }
        #endregion
    }
}
