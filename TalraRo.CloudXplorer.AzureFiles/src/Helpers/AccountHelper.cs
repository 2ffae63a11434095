/*
 * Cleans shared access signature strings so that they keep only known query parameters, and
 * reports whether an account uses shared access. AdjustSharedToken parses a full URI and rebuilds
 * it from its scheme, host and path plus the query filtered by AdjustSharedTokenQueryParts. A
 * string that does not parse as a URI comes back unchanged.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.Helpers
{
    internal static class AccountHelper
    {
        public static string AdjustSharedTokenQueryParts(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Splitting on both '?' and '&' accepts input with or without the leading '?', and
                // drops the empty pieces that '&&' would produce.
                var queryParts = value.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries);

                // Matching is a case-insensitive prefix test, so 'SIG=abc' is kept and 'foo=1' is
                // dropped; 'api-version' has no '=', so any key that starts with it also matches.
                var validQueryParts = new[]
                {
                    "sv=", "sr=", "st=", "si=", "se=", "sp=", "sig=",
                    "api-version", "ss=", "srt=", "sip=", "spr="
                };

                // Example: '?sv=1&foo=2&sig=x' becomes '?sv=1&sig=x'; if no part matches, the
                // result is just '?'.
                return "?" + string.Join("&",
                    queryParts.Where(x =>
                    {
                        foreach (var part in validQueryParts)
                        {
                            if (x.StartsWith(part, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }

                        return false;
                    }));
            }
            // Null or empty input is returned as it is.
            return value;
        }

        public static string AdjustSharedToken(string value)
        {
            try
            {
                var uri = new Uri(value);
                if (!string.IsNullOrEmpty(uri.Query))
                {
                    var queryParts = uri.Query.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries);

                    // GetLeftPart with UriPartial.Path drops the original query and fragment, so
                    // only the filtered query follows the path.
                    return uri.GetLeftPart(UriPartial.Path) + AdjustSharedTokenQueryParts(uri.Query);
                }
            }
            catch (Exception)
            {
            }
            // Reached for a URI without a query and after any parse failure.
            return value;
        }

        public static bool IsSharedAccess(IStorageAccount account)
        {
            // False for account info that is not a StorageAccountInfo, and also when the flag is
            // off.
            return account.AccountInfo is StorageAccountInfo && ((StorageAccountInfo)account.AccountInfo).IsSharedAccess;
        }
    }
}
