/*
 * Builds one service shared access signature URL per selected container or blob, ordered by name.
 * For each item it fills a SharedAccessBlobPolicy from the model's times and permission flags. It
 * leaves out whatever the chosen stored access policy already defines, signs with the account name
 * and key through the storage client library, adds an optional api-version, and prefixes the
 * item's display URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class ServiceSharedAccessSignatureController
    {
        public ServiceSharedAccessSignatureModel Model { get; set; }

        public ServiceSharedAccessSignatureController(object[] items, ServiceSharedAccessSignatureObjectType objectType)
        {
            this.Model = new ServiceSharedAccessSignatureModel { Items = items, ObjectType = objectType };
        }

        private static string GetUri(object item)
        {
            // Anything that is not a Container is cast to IBlobItem, and that cast throws
            // InvalidCastException for other types.
            if (item is Container) return ((Container)item).Uri;
            else return ((IBlobItem)item).Uri;
        }

        public List<ServiceSharedAccessSignatureContainer> CreateSignatures()
        {
            List<ServiceSharedAccessSignatureContainer> signatures = new List<ServiceSharedAccessSignatureContainer>();

            // The sort key is the container or blob Name under the default string comparer.
            foreach (object item in this.Model.Items.OrderBy(x => x is Container ? ((Container)x).Name : ((IBlobItem)x).Name))
            {
                SharedAccessPolicy policy = this.Model.Policy;

                SharedAccessBlobPolicy sabp = new SharedAccessBlobPolicy();
                // A start time from the dialog is used only when no stored policy is chosen or
                // that policy has no start, and it is converted to UTC. Example: a policy with
                // only an expiry takes its start from the dialog and its expiry from the policy.
                if (this.Model.StartTime.HasValue)
                {
                    if (policy == null || !policy.StartTime.HasValue)
                    {
                        sabp.SharedAccessStartTime = this.Model.StartTime.Value.ToUniversalTime();
                    }
                }
                if (this.Model.ExpiryTime.HasValue)
                {
                    if (policy == null || !policy.ExpiryTime.HasValue)
                    {
                        sabp.SharedAccessExpiryTime = this.Model.ExpiryTime.Value.ToUniversalTime();
                    }
                }
                // Permission checkboxes count only when the stored policy grants none. Otherwise
                // sabp.Permissions stays at its default and the policy supplies them.
                if (policy == null || policy.Permissions == SharedAccessPermissions.None)
                {
                    if (this.Model.ReadAccess) sabp.Permissions |= SharedAccessBlobPermissions.Read;
                    if (this.Model.WriteAccess) sabp.Permissions |= SharedAccessBlobPermissions.Write;
                    if (this.Model.DeleteAccess) sabp.Permissions |= SharedAccessBlobPermissions.Delete;
                    if (this.Model.ListAccess) sabp.Permissions |= SharedAccessBlobPermissions.List;
                    if (this.Model.CreateAccess) sabp.Permissions |= SharedAccessBlobPermissions.Create;
                }
                IStorageAccountInfo accountInfo = (item is Container ? (Container)item : ((Blob)item).Container).Account.AccountInfo;
                // Signing uses shared key credentials built from the owning account's name and
                // key.
                StorageCredentials blobCredentials = new StorageCredentials(accountInfo.AccountName, accountInfo.AccountKey);
                IPAddressOrRange ipAddressOrRange;
                // Both bounds make a range. A single bound, whichever one is set, makes a single
                // address. Neither bound gives null, which adds no IP restriction.
                if (string.IsNullOrEmpty(this.Model.IpAddressFrom))
                {
                    ipAddressOrRange = string.IsNullOrEmpty(this.Model.IpAddressTo) ? null : new IPAddressOrRange(this.Model.IpAddressTo);
                }
                else
                {
                    ipAddressOrRange = string.IsNullOrEmpty(this.Model.IpAddressTo) ? new IPAddressOrRange(this.Model.IpAddressFrom) : new IPAddressOrRange(this.Model.IpAddressFrom, this.Model.IpAddressTo);
                }
                // A null protocol leaves the token without a protocol restriction.
                SharedAccessProtocol? protocol = this.Model.IsHttpsOnly ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null;
                string token;
                if (item is Container)
                {
                    token = new CloudBlobContainer(new Uri(((Container)item).Uri), blobCredentials).GetSharedAccessSignature(sabp, policy == null ? null : policy.Id, protocol, ipAddressOrRange);
                }
                else
                {
                    // The blob URI is escaped with Uri.EscapeUriString and then
                    // UriHelper.EscapeSpecialChars before the blob reference is built. The null
                    // argument supplies no response header overrides.
                    token = new CloudBlockBlob(new Uri(UriHelper.EscapeSpecialChars(Uri.EscapeUriString(((Blob)item).Uri))), blobCredentials).GetSharedAccessSignature(sabp, null, policy == null ? null : policy.Id, protocol, ipAddressOrRange);
                }
                // The returned token starts with "?", which is trimmed so each item type can add
                // its own separator below.
                token = token.TrimStart(new[] { '?' });
                if (!string.IsNullOrEmpty(this.Model.ApiVersion))
                {
                    // The api-version parameter is added after signing, so the signature does not
                    // cover it.
                    token += "&api-version=" + this.Model.ApiVersion;
                }
                if (item is Container)
                {
                    string uri = UriHelper.GetDisplayUri(((Container)item).Account, GetUri(item));
                    // Container URLs end in "/?" followed by the token. Blob URLs take the token
                    // after a plain "?".
                    signatures.Add(new ServiceSharedAccessSignatureContainer { ObjectName = ((Container)item).Name, Signature = uri + "/?" + token });
                }
                else
                {
                    signatures.Add(new ServiceSharedAccessSignatureContainer { ObjectName = ((IBlobItem)item).Name, Signature = UriHelper.GetDisplayUri(((IBlobItem)item).Container.Account, GetUri(item)) + "?" + token });
                }
            }

            return signatures;
        }
    }
}
