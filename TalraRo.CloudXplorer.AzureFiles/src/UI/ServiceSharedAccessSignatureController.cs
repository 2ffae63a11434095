/*
 * Builds a ready-to-use shared access signature URL for each selected share or file from the
 * settings held in a ServiceSharedAccessSignatureModel. The constructor only stores the items and
 * the object type. CreateSignatures then walks the items in name order. For each item it merges
 * the model's times, permissions, IP range and protocol with an optional stored access policy. It
 * has the storage client library sign the item with its account key and returns name and URL
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common.Helpers;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.File;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class ServiceSharedAccessSignatureController
    {
        public ServiceSharedAccessSignatureModel Model { get; set; }

        public ServiceSharedAccessSignatureController(object[] items,
                                                ServiceSharedAccessSignatureObjectType objectType)
        {
            Model = new ServiceSharedAccessSignatureModel
                        {
                            Items = items,
                            ObjectType = objectType,
                        };
        }

        /// <summary>
        /// Items are either Share or IFileItem objects, and anything else fails the cast. The URI
        /// returned here is the raw one handed to UriHelper.GetDisplayUri.
        /// </summary>
        private static string GetUri(object item)
        {
            return item is Share ? ((Share)item).Uri : ((IFileItem)item).Uri;
        }

        public List<ServiceSharedAccessSignatureContainer> CreateSignatures()
        {
            var signatures = new List<ServiceSharedAccessSignatureContainer>();
            // Sorting by name returns the list alphabetically, whatever order the caller gave.
            // Policy, credentials and range are rebuilt per item because items may come from
            // different accounts.
            foreach (var item in Model.Items.OrderBy(x => x is Share ? ((Share)x).Name : ((IFileItem)x).Name))
            {
                var policy = Model.Policy;

                var accessPolicy = new SharedAccessFilePolicy();
                // A field is set here only when the stored policy does not define it, so a value
                // held by the stored policy is not repeated in the signature. Local times are
                // converted to UTC for the token.
                if (Model.StartTime.HasValue)
                {
                    if (policy == null || !policy.StartTime.HasValue)
                    {
                        accessPolicy.SharedAccessStartTime = Model.StartTime.Value.ToUniversalTime();
                    }
                }
                if (Model.ExpiryTime.HasValue)
                {
                    if (policy == null || !policy.ExpiryTime.HasValue)
                    {
                        accessPolicy.SharedAccessExpiryTime = Model.ExpiryTime.Value.ToUniversalTime();
                    }
                }
                // Check boxes supply permissions only when there is no stored policy or it grants
                // none. For example, Read and List checked with no policy gives Read | List.
                if (policy == null || policy.Permissions == SharedAccessPermissions.None)
                {
                    if (Model.ReadAccess)
                    {
                        accessPolicy.Permissions |= SharedAccessFilePermissions.Read;
                    }
                    if (Model.WriteAccess)
                    {
                        accessPolicy.Permissions |= SharedAccessFilePermissions.Write;
                    }
                    if (Model.DeleteAccess)
                    {
                        accessPolicy.Permissions |= SharedAccessFilePermissions.Delete;
                    }
                    if (Model.ListAccess)
                    {
                        accessPolicy.Permissions |= SharedAccessFilePermissions.List;
                    }
                    if (Model.CreateAccess)
                    {
                        accessPolicy.Permissions |= SharedAccessFilePermissions.Create;
                    }
                }

                // The account that owns the share, directly or through the file's share, provides
                // the name and key that sign the token.
                var storageInfo = (item is Share ? (Share) item : ((File) item).Share).Account.AccountInfo;
                var cred = new StorageCredentials(storageInfo.AccountName, storageInfo.AccountKey);

                IPAddressOrRange range;
                if (string.IsNullOrEmpty(Model.IpAddressFrom))
                {
                    range = string.IsNullOrEmpty(Model.IpAddressTo) ? null :  new IPAddressOrRange(Model.IpAddressTo);
                }
                else
                {
                    range = string.IsNullOrEmpty(Model.IpAddressTo)
                        ? new IPAddressOrRange(Model.IpAddressFrom)
                        : new IPAddressOrRange(Model.IpAddressFrom, Model.IpAddressTo);
                }

                // Null leaves the protocol out of the signature instead of forcing HTTPS.
                var sharedAccessProtocol = (Model.IsHttpsOnly ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null);

                // The file URI is escaped first so that characters in file names still form a
                // valid Uri. The null passed to the file overload means no response header
                // overrides.
                var signature = item is Share
                                    ? new CloudFileShare(new Uri(((Share) item).Uri), cred).GetSharedAccessSignature(accessPolicy,
                                                                                                       policy == null
                                                                                                           ? null
                                                                                                           : policy.Id,
                                                                                                       sharedAccessProtocol,
                                                                                                       range)
                                    : new CloudFile(new Uri(UriHelper.EscapeSpecialChars(Uri.EscapeUriString(((File) item).Uri))), cred).GetSharedAccessSignature(accessPolicy, null,
                                                                                              policy == null
                                                                                                  ? null
                                                                                                  : policy.Id,
                                                                                              sharedAccessProtocol,
                                                                                              range);
                // The library returns the token with a leading '?'. Removing it lets
                // '&api-version' be appended and the separator be added below.
                signature = signature.TrimStart('?');
                if (!String.IsNullOrEmpty(Model.ApiVersion))
                {
                    signature = signature + "&api-version=" + Model.ApiVersion;
                }
                // Share URLs get '/?' before the token, while file URLs get a bare '?'.
                if (item is Share)
                {
                    var uri = UriHelper.GetDisplayUri(((Share) item).Account, GetUri(item));
                    signatures.Add(new ServiceSharedAccessSignatureContainer { ObjectName = ((Share) item).Name, Signature = uri + "/?" + signature });
                }
                else
                {
                    signatures.Add(new ServiceSharedAccessSignatureContainer { ObjectName = ((IFileItem) item).Name, Signature = UriHelper.GetDisplayUri(((IFileItem) item).Share.Account, GetUri(item)) + "?" + signature });
                }
            }
            return signatures;
        }
    }
}
