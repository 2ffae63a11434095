using System;
using System.Text;
using System.Collections.Specialized;
using System.Security.Cryptography;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Represents a Shared Access Signature (SAS) for Blob requests.
    /// </summary>
    [Serializable]
    public class SharedAccessSignature
    {
        /// <summary>
        /// Sign the SAS using the item and values
        /// </summary>
        private static string Sign(object item, SharedAccessPermissions signedPermissions,
            DateTime? signedStart, DateTime? signedExpiry, SharedAccessPolicy signedIdentifier)
        {
            // Any item that is not a Container is cast to IBlobItem; another type throws
            // InvalidCastException.
            IStorageAccount account = item is Container
                                          ? ((Container)item).Account
                                          : ((IBlobItem) item).Container.Account;

            StringBuilder sb = new StringBuilder();

            // Signed Permissions
            if (signedPermissions != SharedAccessPermissions.None)
            {
                sb.Append(SharedAccessSignatureHelper.PermissionsToString(signedPermissions));
            }
            sb.Append("\n");

            // Signed Start
            if (signedStart != null)
            {
                sb.Append(signedStart.Value.ConvertDateTimeToIsoString());
            }
            sb.Append("\n");

            // Signed Expiry
            if (signedExpiry != null)
            {
                sb.Append(signedExpiry.Value.ConvertDateTimeToIsoString());
            }
            sb.Append("\n");

            // Canonicalized Resource
            sb.Append("/");
            sb.Append(account.AccountName);
            sb.Append("/");
            sb.Append(item is Container ? ((Container)item).Name : ((IBlobItem)item).Container.Name);

            // Only a Blob adds its own name to the resource path. Any other IBlobItem is signed at
            // container level.
            if (item is Blob)
            {
                sb.Append("/");
                sb.Append(((Blob)item).Properties.Name);
            }
            sb.Append("\n");

            // Signed Identifier
            if (signedIdentifier != null)
            {
                sb.Append(signedIdentifier.Id);
            }
            sb.Append("\n");

            // Signed Version
            sb.Append("2012-02-12");

            var signature = new SharedKeyCredentials(account.AccountName, Convert.FromBase64String(account.AccountKey)).ComputeMacSha(sb.ToString());

            return signature;
        }

        /// <summary>
        /// Creates a SAS for a container or blob.
        /// </summary>
        /// <param name="item">An object providing the associated container/blob name and shared key (a <see cref="Container"/> or an <see cref="IBlobItem"/>).</param>
        /// <returns>The generated SAS.</returns>
        public string Create(object item)
        {
            // Query keys are written in insertion order: sv, sr, st, si, se, sp, sig.
            NameValueCollection values = new NameValueCollection();

            // Version
            values.Add("sv", "2012-02-12");

            // Object Type
            values.Add("sr", this.ObjectType == BlobSharedAccessSignatureObjectType.Blob ? "b" : "c");

            // Start Time
            if ((Policy == null || !Policy.StartTime.HasValue) && this.StartTime.HasValue)
            {
                values.Add("st", this.StartTime.Value.ConvertDateTimeToIsoString());
            }

            // Throws when there is no policy and either the expiry or the permissions are missing.
            // With a policy, it throws when neither the policy nor this instance gives an expiry,
            // or when neither gives permissions.
            if (Policy == null &&
                (this.ExpiryTime == null || this.Permissions == SharedAccessPermissions.None) ||
                Policy != null &&
                (Policy.ExpiryTime == null && this.ExpiryTime == null ||
                 Policy.Permissions == SharedAccessPermissions.None && this.Permissions == SharedAccessPermissions.None))
            {
                throw new InvalidOperationException();
            }
            else if (Policy != null)
            {
                values.Add("si", Policy.Id);
            }

            // Expiry Time
            if ((Policy == null || !Policy.ExpiryTime.HasValue) && this.ExpiryTime.HasValue)
            {
                values.Add("se", this.ExpiryTime.Value.ConvertDateTimeToIsoString());
            }

            // Permissions
            if (Policy == null || Policy.Permissions == SharedAccessPermissions.None)
            {
                if (this.Permissions != SharedAccessPermissions.None)
                {
                    values.Add("sp", SharedAccessSignatureHelper.PermissionsToString(this.Permissions));
                }
            }

            // Signature
            values.Add("sig", Sign(item,
                Policy == null || Policy.Permissions == SharedAccessPermissions.None ? this.Permissions : SharedAccessPermissions.None,
                Policy == null || !Policy.StartTime.HasValue ? this.StartTime : (DateTime?)null,
                Policy == null || !Policy.ExpiryTime.HasValue ? this.ExpiryTime : (DateTime?)null,
                this.Policy));

            StringBuilder sb = new StringBuilder();

            foreach (string key in values.Keys)
            {
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }

                sb.Append(key).Append("=").Append(Uri.EscapeDataString(values[key]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets or sets a shared access policy that indicates the type of permissions and time period for the Shared Access Signature (SAS).
        /// </summary>
        public SharedAccessPolicy Policy { get; set; }

        /// <summary>
        /// Gets or sets a value representing the time at which the Shared Access Signature (SAS) becomes valid.
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// Gets or sets a value representing the time after which the Shared Access Signature (SAS) becomes invalid if set; otherwise, <see langword="null"/> if there is no time limit.
        /// </summary>
        public DateTime? ExpiryTime { get; set; }

        /// <summary>
        /// Gets or sets a value representing the allowed operations for Shared Access Signature (SAS) queries.
        /// </summary>
        public SharedAccessPermissions Permissions { get; set; }

        /// <summary>
        /// Gets or sets a value representing the type of Shared Access Signature (SAS) object (the type of object the Service contains).
        /// </summary>
        public BlobSharedAccessSignatureObjectType ObjectType { get; set; }
    }
}
