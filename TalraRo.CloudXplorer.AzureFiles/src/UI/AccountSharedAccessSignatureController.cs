/*
 * Builds an account shared access signature URL for the File service from the settings held in an
 * AccountSharedAccessSignatureModel. The constructor wraps the account in a new model, and the UI
 * edits that model through the Model property. CreateSignature then reads the model once to fill a
 * SharedAccessAccountPolicy, signs it with the account name and key, and joins the token to the
 * account's file endpoint. Nothing is cached, so each call reflects the model's current values.
 */
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class AccountSharedAccessSignatureController
    {
        public AccountSharedAccessSignatureModel Model { get; set; }

        public AccountSharedAccessSignatureController(AccountItem account)
        {
            Model = new AccountSharedAccessSignatureModel(account);
        }

        /// <summary>
        /// Permissions and resource types are built by OR-ing one flag per ticked option, so
        /// ticking read and list gives Read|List. Options left unticked add nothing.
        /// </summary>
        public string CreateSignature()
        {
            SharedAccessAccountPolicy sharedAccessPolicy = new SharedAccessAccountPolicy();

            // The start time is optional and left unset when absent, while the expiry is always
            // set. Both are converted to UTC before signing.
            if (Model.StartTime != null)
            {
                sharedAccessPolicy.SharedAccessStartTime = Model.StartTime.Value.ToUniversalTime();
            }
            sharedAccessPolicy.SharedAccessExpiryTime = Model.ExpiryTime.ToUniversalTime();

            if (Model.ReadAccess)
            {
                sharedAccessPolicy.Permissions |= SharedAccessAccountPermissions.Read;
            }
            if (Model.WriteAccess)
            {
                sharedAccessPolicy.Permissions |= SharedAccessAccountPermissions.Write;
            }
            if (Model.DeleteAccess)
            {
                sharedAccessPolicy.Permissions |= SharedAccessAccountPermissions.Delete;
            }
            if (Model.ListAccess)
            {
                sharedAccessPolicy.Permissions |= SharedAccessAccountPermissions.List;
            }
            if (Model.CreateAccess)
            {
                sharedAccessPolicy.Permissions |= SharedAccessAccountPermissions.Create;
            }
            if (Model.AddAccess)
            {
                sharedAccessPolicy.Permissions |= SharedAccessAccountPermissions.Add;
            }

            // The service is fixed to File, so the token covers no other storage service.
            sharedAccessPolicy.Services = SharedAccessAccountServices.File;
            
            if (Model.ObjectResource)
            {
                sharedAccessPolicy.ResourceTypes |= SharedAccessAccountResourceTypes.Object;
            }
            if (Model.ContainerResource)
            {
                sharedAccessPolicy.ResourceTypes |= SharedAccessAccountResourceTypes.Container;
            }
            if (Model.ServiceResource)
            {
                sharedAccessPolicy.ResourceTypes |= SharedAccessAccountResourceTypes.Service;
            }

            IStorageAccountInfo accountInfo = Model.Account.StorageAccount.AccountInfo;
            StorageCredentials storageCredentials = new StorageCredentials(accountInfo.AccountName, accountInfo.AccountKey);

            // A single address can come from either box. Only From gives that address, only To
            // gives that address, and both give a From–To range. Neither leaves the policy without
            // an IP restriction.
            if (string.IsNullOrEmpty(Model.IpAddressFrom))
            {
                sharedAccessPolicy.IPAddressOrRange = string.IsNullOrEmpty(Model.IpAddressTo)
                                                          ? null
                                                          : new IPAddressOrRange(Model.IpAddressTo);
            }
            else
            {
                sharedAccessPolicy.IPAddressOrRange = string.IsNullOrEmpty(Model.IpAddressTo)
                                                          ? new IPAddressOrRange(Model.IpAddressFrom)
                                                          : new IPAddressOrRange(Model.IpAddressFrom, Model.IpAddressTo);
            }

            // Null leaves the protocol restriction out of the policy.
            sharedAccessPolicy.Protocols = Model.IsHttpsOnly ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null;

            CloudStorageAccount account = new CloudStorageAccount(storageCredentials, accountInfo.UseHttps);
            // The leading '?' is trimmed so that the fixed "/?" added at the end does not produce
            // a doubled question mark.
            string sasToken =
                account.GetSharedAccessSignature(sharedAccessPolicy).TrimStart('?');

            // The api-version parameter is appended after signing, so it is not part of the signed
            // token.
            if (!string.IsNullOrEmpty(Model.ApiVersion))
            {
                sasToken += "&api-version=" + Model.ApiVersion;
            }

            string url;
            if (string.IsNullOrEmpty(accountInfo.AdditionalInfo))
            {
                url = string.Format("{0}{1}.{2}", accountInfo.UseHttps || Model.IsHttpsOnly ? "https://" : "http://",
                                            accountInfo.AccountName,
                                            "file.core.windows.net");
            }
            else
            {
                url = string.Format("{0}{1}.{2}.{3}", accountInfo.UseHttps || Model.IsHttpsOnly ? "https://" : "http://",
                                            accountInfo.AccountName,
                                            "file",
                                            accountInfo.AdditionalInfo);
            }

            return url + "/?" + sasToken;
        }
    }
}
