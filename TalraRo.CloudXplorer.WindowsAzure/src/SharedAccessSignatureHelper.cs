/*
 * Converts nullable DateTime values to UTC timestamp strings, and converts the
 * BlobService.SharedAccessPermissions flags to and from a letter string. Both permission methods
 * walk two parallel arrays in the order r, w, d, l, so each letter must stay at the same index as
 * its flag.
 */
using System;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;


namespace TalraRo.CloudXplorer.WindowsAzure
{
    internal static class SharedAccessSignatureHelper
    {
        public static string GetDateTimeOrEmpty(DateTime? value)
        {
            return GetDateTimeOrNull(value) ?? string.Empty;
        }

        static string GetDateTimeOrNull(DateTime? value)
        {            
            // Converting to UTC first makes the literal trailing Z correct; for example 10:00
            // local time at UTC+2 yields "...T08:00:00Z".
            return !value.HasValue ? null : value.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        public static BlobService.SharedAccessPermissions StringToPermissions(string value)
        {
			BlobService.SharedAccessPermissions result = BlobService.SharedAccessPermissions.None;
            if (string.IsNullOrEmpty(value))
            {
                return result;
            }

			var permissions = new []
			{
				BlobService.SharedAccessPermissions.Read,
				BlobService.SharedAccessPermissions.Write,
				BlobService.SharedAccessPermissions.Delete,
				BlobService.SharedAccessPermissions.List
			};

			var permission = new []
			{
				"r",
				"w",
				"d",
				"l"
			};

            for (int i = 0; i < permission.Length; i++)
            {
				// The match is a case-insensitive substring test, so "WL" and "lw" both give
				// Write|List; unknown letters and repeats add nothing.
				if (value.IndexOf(permission[i], StringComparison.OrdinalIgnoreCase) >= 0)
				{
					result |= permissions[i];
				}
            }

            return result;
        }
        public static string PermissionsToString(BlobService.SharedAccessPermissions permissions)
        {
            StringBuilder value = new StringBuilder();
			var shared = new []
			{
				BlobService.SharedAccessPermissions.Read,
				BlobService.SharedAccessPermissions.Write,
				BlobService.SharedAccessPermissions.Delete,
				BlobService.SharedAccessPermissions.List
			};

			var permission = new []
			{
				"r",
				"w",
				"d",
				"l"
			};

			for (int i = 0; i < shared.Length; i++)
			{
				// A flag is written only when all of its bits are set, and letters always come out
				// in r, w, d, l order, so Write|Read gives "rw" and None gives an empty string.
				if ((permissions & shared[i]) == shared[i])
				{
					value.Append(permission[i]);
				}
			}
            return value.ToString();
        }
       
    
    }
}
