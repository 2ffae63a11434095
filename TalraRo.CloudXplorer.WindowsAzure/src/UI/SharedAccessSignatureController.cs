/*
 * Builds shared access signature strings for the selected containers and blobs from one shared
 * model. Items are taken in name order, and each gets a signature built from the model's UTC
 * times, stored policy and ticked permissions, appended to the item's escaped URI. A container can
 * yield a blob-access entry, a list entry, both or none; a blob yields exactly one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    class SharedAccessSignatureController
    {
        #region Public Properties
        public SharedAccessSignatureModel Model { get; set; }
        #endregion

        #region Constructors
        public SharedAccessSignatureController(object[] items, SharedAccessSignatureObjectType objectType)
        {
            Model = new SharedAccessSignatureModel
            {
                Items = items,
                ObjectType = objectType
            };
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Containers use their own Uri; any other item is cast to IBlobItem, so an item of another
        /// type throws InvalidCastException.
        /// </summary>
        static string GetUri(object item)
        {
            var container = item as Container;
            if (container != null)
            {
                return container.Uri;
            }
            return ((IBlobItem)item).Uri;
        }
        #endregion

        #region Public Methods
        public List<SharedAccessSignatureContainer> CreateSignatures()
        {
            var result = new List<SharedAccessSignatureContainer>();

            foreach (var item in
                Model.Items.OrderBy(x => x is Container ? ((Container)x).Name : ((IBlobItem)x).Name))
            {
                // Start and expiry times are converted to UTC before signing; an unset time stays
                // null.
                var policy = new SharedAccessSignature
                {
                    StartTime = Model.StartTime != null ? (DateTime?)Model.StartTime.Value.ToUniversalTime() : null,
                    ObjectType = Model.ObjectType,
                    Policy = Model.Policy,
                    ExpiryTime =
                        Model.ExpiryTime != null ? (DateTime?)Model.ExpiryTime.Value.ToUniversalTime() : null
                };

                // Each ticked box adds its flag, so Read and List give Read | List; with nothing
                // ticked, the permissions stay None.
                var permissions = SharedAccessPermissions.None;
                if (Model.ReadAccess)
                {
                    permissions |= SharedAccessPermissions.Read;
                }
                if (Model.WriteAccess)
                {
                    permissions |= SharedAccessPermissions.Write;
                }
                if (Model.DeleteAccess)
                {
                    permissions |= SharedAccessPermissions.Delete;
                }
                if (Model.ListAccess)
                {
                    permissions |= SharedAccessPermissions.List;
                }

                policy.Permissions = permissions;

                var queryString = policy.Create(item);

                if (item is Container)
                {
                    // Reduces to: List is ticked, or a stored policy grants List.
                    var listAccess = Model.Policy == null && Model.ListAccess ||
                        (Model.Policy != null && (Model.Policy.HasPermission(SharedAccessPermissions.List) ||
                        (!Model.Policy.HasPermission(SharedAccessPermissions.List) && Model.ListAccess)));

                    var allReadAccess = Model.ReadAccess || Model.WriteAccess || Model.DeleteAccess;

                    // Any flag left after removing list is some permission other than list.
                    var policyAccess = Model.Policy != null
                        && (Model.Policy.Permissions & ~SharedAccessPermissions.List) != SharedAccessPermissions.None;

                    // Reduces to: Read, Write or Delete is ticked, or a stored policy grants
                    // anything besides List. When both this and listAccess are false, the
                    // container adds no entry.
                    var accessWithoutList = (Model.Policy == null && allReadAccess) || (Model.Policy != null && (policyAccess || allReadAccess));

                    if (accessWithoutList)
                    {
                        result.Add(new SharedAccessSignatureContainer
                        {
                            ObjectName = ((Container)item).Name,
                            Method = Properties.Resources.AllMethodsExceptList,
                            Signature = Uri.EscapeUriString(GetUri(item))  + "/##insert-blob-url-here##?" + queryString
                        });
                    }

                    if (listAccess)
                    {
                        result.Add(new SharedAccessSignatureContainer
                        {
                            ObjectName = ((Container)item).Name,
                            Method = Properties.Resources.ListMethod,
                            Signature = Uri.EscapeUriString(GetUri(item)) + "?restype=container&comp=list&" + queryString
                        });
                    }
                }
                else
                {
                    result.Add(new SharedAccessSignatureContainer
                    {
                        ObjectName = ((IBlobItem)item).Name,
                        Method = Properties.Resources.AllMethods,
                        Signature = Uri.EscapeUriString(GetUri(item)) + "?" + queryString
                    });
                }
            }
            return result;
        }
        #endregion
    }
}
