/*
 * Builds a shared access signature query string for a container or blob. Create decides which of
 * start, expiry and permissions go into the query and which come from the attached Policy. Sign
 * then builds the string to sign from the same choices and computes a keyed hash with the account
 * key. A value that the policy already supplies is left out of both the query and the signed
 * string, so the two stay consistent.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    using System.Linq;

    [Serializable]
    public class SharedAccessSignature
    {
        public SharedAccessPolicy Policy { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? ExpiryTime { get; set; }

        public SharedAccessPermissions Permissions { get; set; }

        public SharedAccessSignatureObjectType ObjectType { get; set; }

        /// <summary>
        /// The string to sign has five newline-separated parts: permissions, start, expiry,
        /// /account/container with /blobname added for a Blob, and the policy Id; a missing part is
        /// left empty but keeps its newline. The item must be a Container or an IBlobItem,
        /// otherwise the cast throws, and an invalid base64 account key makes FromBase64String
        /// throw FormatException.
        /// </summary>
        private static string Sign(object item, SharedAccessPermissions signedPermissions, DateTime? signedStart,
            DateTime? signedExpiry, SharedAccessPolicy signedIdentifier)
        {
            IStorageAccount account = item is Container ? ((Container)item).Account : ((IBlobItem)item).Container.Account;

            StringBuilder builder = new StringBuilder();
            if (signedPermissions != SharedAccessPermissions.None)
            {
                builder.Append(SharedAccessSignatureHelper.PermissionsToString(signedPermissions));
            }

            builder.Append("\n");

            if (signedStart.HasValue)
            {
                builder.Append(DateTimeHelper.ConvertDateTimeToIsoString(signedStart.Value));
            }

            builder.Append("\n");

            if (signedExpiry.HasValue)
            {
                builder.Append(DateTimeHelper.ConvertDateTimeToIsoString(signedExpiry.Value));
            }

            builder.Append("\n");
            builder.Append("/");
            builder.Append(account.AccountInfo.AccountName);
            builder.Append("/");
            builder.Append(item is Container ? ((Container)item).Name : ((IBlobItem)item).Container.Name);

            if (item is Blob)
            {
                builder.Append("/");
                builder.Append(((Blob)item).Properties.Name);
            }

            builder.Append("\n");

            if (signedIdentifier != null)
            {
                builder.Append(signedIdentifier.Id);
            }

            SharedKeyCredentials credentials =
                new SharedKeyCredentials(account.AccountInfo.AccountName, Convert.FromBase64String(account.AccountInfo.AccountKey));

            return credentials.ComputeMacSha(builder.ToString());
        }

        public string Create(object item)
        {
            NameValueCollection signedQueryParameters = new NameValueCollection();
            // Any object type other than Blob is marked c.
            signedQueryParameters.Add("sr", this.ObjectType == SharedAccessSignatureObjectType.Blob ? "b" : "c");

            StringBuilder builder;
            if ((this.Policy == null || !this.Policy.StartTime.HasValue) &&
                this.StartTime.HasValue)
            {
                signedQueryParameters.Add("st", DateTimeHelper.ConvertDateTimeToIsoString(this.StartTime.Value));
            }

            // Without a Policy, an expiry and non-None permissions are both required; with a
            // Policy, either the policy or this object can meet each requirement, and otherwise
            // InvalidOperationException is thrown.
            if (this.Policy == null)
            {
                if (!this.ExpiryTime.HasValue || this.Permissions == SharedAccessPermissions.None)
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                if ((!this.Policy.ExpiryTime.HasValue && !this.ExpiryTime.HasValue) ||
                    (this.Policy.Permissions == SharedAccessPermissions.None &&
                     this.Permissions == SharedAccessPermissions.None))
                {
                    throw new InvalidOperationException();
                }

                signedQueryParameters.Add("si", this.Policy.Id);
            }

            if ((this.Policy == null || !this.Policy.ExpiryTime.HasValue) &&
                this.ExpiryTime.HasValue)
            {
                signedQueryParameters.Add("se", DateTimeHelper.ConvertDateTimeToIsoString(this.ExpiryTime.Value));
            }

            if ((this.Policy == null || (this.Policy.Permissions == SharedAccessPermissions.None)) &&
                this.Permissions != SharedAccessPermissions.None)
            {
                signedQueryParameters.Add("sp", SharedAccessSignatureHelper.PermissionsToString(this.Permissions));
            }

            // The arguments mirror the st, se and sp choices above, so a value appears in the
            // signature only when it was also put in the query.
            signedQueryParameters.Add(
                "sig",
                Sign(
                    item,
                    this.Policy == null || this.Policy.Permissions == SharedAccessPermissions.None
                        ? this.Permissions
                        : SharedAccessPermissions.None,
                    this.Policy != null && this.Policy.StartTime.HasValue
                        ? null
                        : this.StartTime,
                    this.Policy != null && this.Policy.ExpiryTime.HasValue
                        ? null
                        : this.ExpiryTime,
                    this.Policy));

            builder = new StringBuilder();
            // NameValueCollection keeps insertion order, so the result runs sr, st, si, se, sp,
            // sig with absent keys skipped; for example a blob with no policy and no start gives
            // sr=b&se=...&sp=...&sig=..., each value escaped with Uri.EscapeDataString.
            foreach (string key in signedQueryParameters.Keys)
            {
                if (builder.Length > 0)
                {
                    builder.Append("&");
                }

                builder.Append(key).Append("=").Append(
                    Uri.EscapeDataString(signedQueryParameters[key]));
            }

            return builder.ToString();
        }
    }
}
