/*
 * Converts shared access permission flags to and from their single-letter form and formats
 * optional times as UTC strings for access-policy XML.
 */
using System;
using System.Globalization;
using System.Text;

namespace TalraRo.AzureXplorer.Services
{
    internal static class SharedAccessSignatureHelper
    {
        /// <summary>
        /// Null gives an empty string; otherwise the time is converted to UTC and formatted as
        /// yyyy-MM-ddTHH:mm:ssZ with the invariant culture.
        /// </summary>
        public static string GetDateTimeOrEmpty(DateTime? value)
        {
            return GetDateTimeOrNull(value) ?? String.Empty;
        }

        private static string GetDateTimeOrNull(DateTime? value)
        {
            if (value == null)
                return null;

            return value.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Each letter anywhere in value sets its flag, ignoring case, order, repeats and unknown
        /// letters: "LR" gives Read|List, and null or empty gives None.
        /// </summary>
        public static SharedAccessPermissions StringToPermissions(string value)
        {
            var result = SharedAccessPermissions.None;

            if (String.IsNullOrEmpty(value))
                return result;

            SharedAccessPermissions[] enums =
            {
                SharedAccessPermissions.Read,
                SharedAccessPermissions.Add,
                SharedAccessPermissions.Update,
                SharedAccessPermissions.Write,
                SharedAccessPermissions.Delete,
                SharedAccessPermissions.List,
                SharedAccessPermissions.Process
            };

            // The flag and letter arrays are matched by index, so they must be kept in the same
            // order.
            string[] chars = { "r", "a", "u", "w", "d", "l", "p" };

            for (int i = 0; i < chars.Length; i++)
                if (value.IndexOf(chars[i], StringComparison.OrdinalIgnoreCase) >= 0)
                    result |= enums[i];

            return result;
        }

        /// <summary>
        /// Letters are written in the fixed order r, a, u, w, d, l, p however the flags were
        /// combined, so Delete|Read|List gives "rdl" and None gives an empty string.
        /// </summary>
        public static string PermissionsToString(SharedAccessPermissions permissions)
        {
            StringBuilder sb = new StringBuilder();

            SharedAccessPermissions[] enums =
            {
                SharedAccessPermissions.Read,
                SharedAccessPermissions.Add,
                SharedAccessPermissions.Update,
                SharedAccessPermissions.Write,
                SharedAccessPermissions.Delete,
                SharedAccessPermissions.List,
                SharedAccessPermissions.Process
            };
            
            string [] chars = { "r", "a", "u", "w", "d", "l", "p" };

            for (int i = 0; i < enums.Length; i++)
                if ((permissions & enums[i]) == enums[i])
                    sb.Append(chars[i]);
            
            return sb.ToString();
        }
    }
}
