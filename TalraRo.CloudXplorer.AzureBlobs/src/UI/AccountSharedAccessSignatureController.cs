/*
 * Builds a shareable URL that carries an account-level shared access signature for the blob
 * service. The signature is made from the values held in the model. CreateSignature copies the
 * model's times, permission and resource flags, IP range and protocol choice into a
 * SharedAccessAccountPolicy. It signs the policy with the account name and key, optionally adds an
 * api-version parameter, and puts the blob endpoint of the account in front. The model can be
 * edited between calls, and each call reads its current values.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class AccountSharedAccessSignatureController
    {
        public AccountSharedAccessSignatureModel Model { get; set; }

        public AccountSharedAccessSignatureController(AccountItem account)
        {
            Model = new AccountSharedAccessSignatureModel(account);
        }

        public string CreateSignature()
        {
            var policy = new SharedAccessAccountPolicy();

            // With no start time the policy's start stays unset, so the token is valid from the
            // moment it is issued.
            if (Model.StartTime.HasValue)
            {
                policy.SharedAccessStartTime = Model.StartTime.Value.ToUniversalTime();
            }

            policy.SharedAccessExpiryTime = Model.ExpiryTime.ToUniversalTime();

            if (Model.ReadAccess) policy.Permissions |= SharedAccessAccountPermissions.Read;
            if (Model.WriteAccess) policy.Permissions |= SharedAccessAccountPermissions.Write;
            if (Model.DeleteAccess) policy.Permissions |= SharedAccessAccountPermissions.Delete;
            if (Model.ListAccess) policy.Permissions |= SharedAccessAccountPermissions.List;
            if (Model.CreateAccess) policy.Permissions |= SharedAccessAccountPermissions.Create;
            if (Model.AddAccess) policy.Permissions |= SharedAccessAccountPermissions.Add;

            // Only the blob service is granted, whatever resource types are chosen.
            policy.Services = SharedAccessAccountServices.Blob;

            if (Model.ObjectResource) policy.ResourceTypes |= SharedAccessAccountResourceTypes.Object;
            if (Model.ContainerResource) policy.ResourceTypes |= SharedAccessAccountResourceTypes.Container;
            if (Model.ServiceResource) policy.ResourceTypes |= SharedAccessAccountResourceTypes.Service;

            IStorageAccountInfo accountInfo = Model.Account.StorageAccount.AccountInfo;
            var credentials = new StorageCredentials(accountInfo.AccountName, accountInfo.AccountKey);

            if (String.IsNullOrEmpty(Model.IpAddressFrom))
            {
                policy.IPAddressOrRange = String.IsNullOrEmpty(Model.IpAddressTo) ? (IPAddressOrRange)null : new IPAddressOrRange(Model.IpAddressTo);
            }
            else
            {
                policy.IPAddressOrRange = String.IsNullOrEmpty(Model.IpAddressTo) ? new IPAddressOrRange(Model.IpAddressFrom) : new IPAddressOrRange(Model.IpAddressFrom, Model.IpAddressTo);
            }

            policy.Protocols = Model.IsHttpsOnly ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null;

            CloudStorageAccount account = new CloudStorageAccount(credentials, accountInfo.UseHttps);

            string accessToken = account.GetSharedAccessSignature(policy);
            // The token comes back as a query string that may start with '?'. The '?' is stripped
            // so the "/?" added at the end does not double it.
            accessToken = accessToken.TrimStart('?');
            if (!String.IsNullOrEmpty(Model.ApiVersion))
            {
                // The api-version parameter is added after the token is produced, so it is not one
                // of the policy fields that were signed.
                accessToken = accessToken + "&" + "api-version" + "=" + Model.ApiVersion;
            }

            string uri;

            // The scheme is https if the account uses https or the link is restricted to https. A
            // non-empty AdditionalInfo switches the host to the "blob" label with that suffix.
            if(String.IsNullOrEmpty(accountInfo.AdditionalInfo))
            {
                uri =
                    String.Format("{0}{1}.{2}", (accountInfo.UseHttps || Model.IsHttpsOnly) ? "https://" : "http://", accountInfo.AccountName,
                                  "blob.core.windows.net");
            }
            else
            {
                uri =
                    String.Format("{0}{1}.{2}.{3}", (accountInfo.UseHttps || Model.IsHttpsOnly) ? "https://" : "http://", accountInfo.AccountName,
                                  "blob", accountInfo.AdditionalInfo);
            }


            return uri + "/?" + accessToken;
        }

    }
}
