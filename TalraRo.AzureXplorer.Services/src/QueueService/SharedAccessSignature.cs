using System;
using System.Text;
using System.Collections.Specialized;
using System.Security.Cryptography;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.QueueService
{
    /// <summary>
    /// Represents a Shared Access Signature (SAS) for Queue requests.
    /// </summary>
    [Serializable]
    public class SharedAccessSignature
    {
        /// <summary>
        /// Sign the SAS using the item and values
        /// </summary>
        private static string Sign(Queue queue, SharedAccessPermissions signedPermissions,
            DateTime? signedStart, DateTime? signedExpiry, SharedAccessPolicy signedIdentifier)
        {
            // The string-to-sign has six newline-separated fields in a fixed order: permissions,
            // start, expiry, canonical resource, identifier, version. Empty fields still keep
            // their newline, so the order must not change.
            IStorageAccount account = queue.Account;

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
            sb.Append(queue.Name);
            sb.Append("\n");

            // Signed Identifier
            if (signedIdentifier != null)
            {
                sb.Append(signedIdentifier.Id);
            }
            sb.Append("\n");

            // Signed Version
            sb.Append("2012-02-12");

            // The account key is Base64 text and is decoded before use; a key that is not valid
            // Base64 throws FormatException here.
            var signature = new SharedKeyCredentials(account.AccountName, Convert.FromBase64String(account.AccountKey)).ComputeMacSha(sb.ToString());

            return signature;
        }

        /// <summary>
        /// Creates a SAS for a queue.
        /// </summary>
        /// <param name="queue">The queue providing the associated queue name and shared key.</param>
        /// <returns>The generated SAS.</returns>
        public string Create(Queue queue)
        {
            // NameValueCollection enumerates keys in insertion order, so the query comes out as
            // sv, st, si, se, sp, sig, each only when present.
            NameValueCollection values = new NameValueCollection();

            // Version
            values.Add("sv", "2012-02-12");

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
            values.Add("sig", Sign(queue,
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

                // Values are escaped for URLs; the Base64 signature's '+', '/' and '=' become
                // percent codes.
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
    }
}
