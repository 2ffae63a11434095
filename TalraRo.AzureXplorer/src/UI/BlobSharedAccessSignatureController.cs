/*
 * Builds shared access signature URLs for a set of selected containers and blobs, all with the
 * same start time, expiry, policy and permissions from the model. Items are processed in name
 * order, and times are converted to UTC before signing. A blob gives one entry; a container gives
 * up to two, one for blob operations with a placeholder path and one for listing, depending on
 * which permissions the check boxes and policy grant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.UI
{
    internal class BlobSharedAccessSignatureController
    {
        public BlobSharedAccessSignatureModel Model { get; set; }

        public BlobSharedAccessSignatureController(object[] items, BlobSharedAccessSignatureObjectType objectType)
        {
            Model = new BlobSharedAccessSignatureModel { Items = items, ObjectType = objectType };
        }

        private static string GetUri(object item)
        {
            // Anything that is not a Container is cast to IBlobItem, so any other item type throws
            // InvalidCastException.
            if (item is Container) return ((Container)item).Uri;
            return ((IBlobItem)item).Uri;
        }

        public List<BlobSharedAccessSignatureContainer> CreateSignatures()
        {
            var results = new List<BlobSharedAccessSignatureContainer>();
            // Containers and blobs are sorted together by name.
            foreach (object item in Model.Items.OrderBy(it => (it is Container) ? ((Container)it).Name : ((IBlobItem)it).Name))
            {
                var sharedAccessPolicy = new SharedAccessSignature
                                         {
                                             StartTime = Model.StartTime.HasValue ? Model.StartTime.Value.ToUniversalTime() : (DateTime?)null,
                                             ObjectType = Model.ObjectType,
                                             Policy = Model.Policy,
                                             ExpiryTime = Model.ExpiryTime.HasValue ? Model.ExpiryTime.Value.ToUniversalTime() : (DateTime?)null
                                         };
                // Flags are combined from the check boxes, e.g. Read and List ticked gives Read |
                // List.
                SharedAccessPermissions permissions = SharedAccessPermissions.None;
                if (Model.ReadAccess) permissions |= SharedAccessPermissions.Read;
                if (Model.WriteAccess) permissions |= SharedAccessPermissions.Write;
                if (Model.DeleteAccess) permissions |= SharedAccessPermissions.Delete;
                if (Model.ListAccess) permissions |= SharedAccessPermissions.List;
                sharedAccessPolicy.Permissions = permissions;
                var signature = sharedAccessPolicy.Create(item);
                if (item is Container)
                {
                    // True when List is ticked or when a policy grants List.
                    bool hasListAccessOnlyInPolicy =
                        (Model.Policy == null && Model.ListAccess) ||
                        (Model.Policy != null && (Model.Policy.HasPermission(SharedAccessPermissions.List) || (!Model.Policy.HasPermission(SharedAccessPermissions.List) && Model.ListAccess)));
                    bool hasAtLeastOneOtherAccess = Model.ReadAccess || Model.WriteAccess || Model.DeleteAccess;
                    // This holds when the policy grants some of Read, Write or Delete, with or
                    // without List.
                    bool hasPolicyWithAtLeastOneOtherAccess = Model.Policy != null && (Model.Policy.Permissions & (SharedAccessPermissions.Read | SharedAccessPermissions.Write | SharedAccessPermissions.Delete)) != SharedAccessPermissions.None;
                    // True when Read, Write or Delete is ticked, or a policy grants any of them; a
                    // policy granting only List with nothing else ticked yields just the list
                    // entry.
                    bool showBlobSignature =
                        (Model.Policy == null && hasAtLeastOneOtherAccess) ||
                        (Model.Policy != null && (hasPolicyWithAtLeastOneOtherAccess || hasAtLeastOneOtherAccess));
                    // The placeholder segment marks where a blob name goes after the escaped
                    // container URI.
                    if (showBlobSignature)
                        results.Add(new BlobSharedAccessSignatureContainer
                                    {
                                        ObjectName = ((Container)item).Name,
                                        Method = Resources.AllMethodsExceptList,
                                        Signature = Uri.EscapeUriString(GetUri(item)) + "/##insert-blob-url-here##?" + signature
                                    });
                    // This entry uses the container list query, so the signature is usable for
                    // listing blobs.
                    if (hasListAccessOnlyInPolicy)
                        results.Add(new BlobSharedAccessSignatureContainer
                                    {
                                        ObjectName = ((Container)item).Name,
                                        Method = Resources.ListMethod,
                                        Signature = Uri.EscapeUriString(GetUri(item)) + "?restype=container&comp=list&" + signature
                                    });
                }
                else
                    results.Add(new BlobSharedAccessSignatureContainer
                                {
                                    ObjectName = ((IBlobItem)item).Name,
                                    Method = Resources.AllMethods,
                                    Signature = Uri.EscapeUriString(GetUri(item)) + "?" + signature
                                });
            }
            return results;
        }
    }
}
