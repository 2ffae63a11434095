/*
 * Builds the query string of a table shared access signature. Create collects the parameters,
 * leaving out any start time, expiry or permissions the chosen stored policy already defines, and
 * checks that an expiry and permissions come from somewhere. It then signs a newline-separated
 * string through Sign using the account key. Fields left to the policy are also blank in the
 * signed string.
 */
using System.Text;
using System.Collections.Specialized;

namespace TalraRo.AzureXplorer.Services.TableService
{
    using System;
    using TalraRo.AzureXplorer.Common;

    [Serializable]
    public class SharedAccessSignature
    {
        public SharedAccessPolicy Policy { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? ExpiryTime { get; set; }
        public SharedAccessPermissions Permissions { get; set; }

        /// <summary>
        /// The string to sign has ten fields in a fixed order, each on its own line. An absent
        /// field leaves an empty line, so the positions of the other fields never shift.
        /// </summary>
        private static string Sign(
            IStorageAccount account,
            string tableName,
            SharedAccessPermissions signedPermissions,
            DateTime? signedStart,
            DateTime? signedExpiry,
            SharedAccessPolicy signedIdentifier,
            string startPartitionKey,
            string startRowKey,
            string endPartitionKey,
            string endRowKey)
        {
            var builder = new StringBuilder();

            if (signedPermissions != SharedAccessPermissions.None)
            {
                builder.Append(SharedAccessSignatureHelper.PermissionsToString(signedPermissions));
            }

            builder.Append("\n"); // String-to-sign

            if (signedStart.HasValue)
            {
                builder.Append(DateTimeHelper.ConvertDateTimeToIsoString(signedStart.Value));
            }

            builder.Append("\n"); // String-to-sign

            if (signedExpiry.HasValue)
            {
                builder.Append(DateTimeHelper.ConvertDateTimeToIsoString(signedExpiry.Value));
            }

            builder.Append("\n"); // String-to-sign

            builder.Append("/");
            builder.Append(account.AccountName);
            builder.Append("/");
            // The table name is lowercased only in the signed resource; the tn parameter keeps the
            // caller's casing.
            builder.Append(tableName.ToLowerInvariant());

            builder.Append("\n"); // String-to-sign

            if (signedIdentifier != null)
            {
                builder.Append(signedIdentifier.Id);
            }

            builder.Append("\n"); // String-to-sign

            // version
            builder.Append("2012-02-12");
            builder.Append("\n"); // String-to-sign

            // A null or empty range key adds nothing here, leaving its line empty to match the
            // omitted query parameter.
            builder.Append(startPartitionKey);
            builder.Append("\n"); // String-to-sign

            builder.Append(startRowKey);
            builder.Append("\n"); // String-to-sign

            builder.Append(endPartitionKey);
            builder.Append("\n"); // String-to-sign

            builder.Append(endRowKey);

            // The account key must be base64 text; otherwise Convert.FromBase64String throws
            // FormatException.
            var credentials = new SharedKeyCredentials(account.AccountName, Convert.FromBase64String(account.AccountKey));

            return credentials.ComputeMacSha(builder.ToString());
        }

        public string Create(IStorageAccount account, string tableName, string startPartitionKey, string startRowKey, string endPartitionKey, string endRowKey)
        {
            var parameters = new NameValueCollection();

            // version
            parameters.Add("sv", "2012-02-12");

            parameters.Add("tn", tableName);

            // The start time goes into the query only when it is set here and not already on the
            // policy.
            if ((Policy == null || !Policy.StartTime.HasValue) && StartTime.HasValue)
            {
                parameters.Add("st", DateTimeHelper.ConvertDateTimeToIsoString(StartTime.Value));
            }

            // Without a policy, both an expiry and permissions must be set here; with a policy,
            // each must come from the policy or from this object. Since && binds tighter than ||,
            // the second test reads as missing expiry, or permissions missing on both. Example: a
            // policy with an expiry but no permissions, plus Permissions None, throws
            // InvalidOperationException.
            if (Policy == null)
            {
                if (!ExpiryTime.HasValue || this.Permissions == SharedAccessPermissions.None)
                {
                    throw new InvalidOperationException();
                }
            }
            else if ((!Policy.ExpiryTime.HasValue && !ExpiryTime.HasValue) || Policy.Permissions == SharedAccessPermissions.None && this.Permissions == SharedAccessPermissions.None)
            {
                throw new InvalidOperationException();
            }
            else
            {
                // The policy identifier is sent only after the checks above pass.
                parameters.Add("si", Policy.Id);
            }

            if ((Policy == null || !Policy.ExpiryTime.HasValue) && ExpiryTime.HasValue)
            {
                parameters.Add("se", DateTimeHelper.ConvertDateTimeToIsoString(ExpiryTime.Value));
            }

            if ((Policy == null || Policy.Permissions == SharedAccessPermissions.None) && Permissions != SharedAccessPermissions.None)
            {
                parameters.Add("sp", SharedAccessSignatureHelper.PermissionsToString(Permissions));
            }

            // Empty range keys are left out of the query but are still passed, empty, to Sign.
            if (!string.IsNullOrEmpty(startPartitionKey))
            {
                parameters.Add("startpk", startPartitionKey);
            }

            if (!string.IsNullOrEmpty(startRowKey))
            {
                parameters.Add("startrk", startRowKey);
            }

            if (!string.IsNullOrEmpty(endPartitionKey))
            {
                parameters.Add("endpk", endPartitionKey);
            }

            if (!string.IsNullOrEmpty(endRowKey))
            {
                parameters.Add("endrk", endRowKey);
            }

            // The signed values mirror the query: each field the policy supplies is passed as None
            // or null.
            parameters.Add(
                "sig",
                Sign(
                    account,
                    tableName,
                    (Policy == null || Policy.Permissions == SharedAccessPermissions.None) ? Permissions : SharedAccessPermissions.None,
                    (Policy != null && Policy.StartTime.HasValue) ? null : StartTime,
                    (Policy != null && Policy.ExpiryTime.HasValue) ? null : ExpiryTime,
                    Policy,
                    startPartitionKey,
                    startRowKey,
                    endPartitionKey,
                    endRowKey));

            var builder = new StringBuilder();
            // Keys come out in insertion order. Example: no policy, plus an expiry and
            // permissions, gives sv, tn, se, sp, sig.
            foreach (string key in parameters.Keys)
            {
                if (builder.Length > 0)
                {
                    builder.Append("&");
                }

                // Values are escaped with Uri.EscapeDataString; the keys are fixed names appended
                // as is.
                builder.Append(key).Append("=").Append(Uri.EscapeDataString(parameters[key]));
            }

            return builder.ToString();
        }
    }
}
