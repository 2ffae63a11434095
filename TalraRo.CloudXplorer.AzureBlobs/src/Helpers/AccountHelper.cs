/*
 * Trims shared access signature URLs down to a fixed set of known query parameters.
 * AdjustSharedToken parses a URL, keeps everything up to and including the path, and passes the
 * query to AdjustSharedTokenQueryParts, which keeps only the parameters that start with a listed
 * prefix and rebuilds the query string. IsSharedAccess reads the shared-access flag only after it
 * has confirmed the account info type.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.Helpers
{
    internal static class AccountHelper
    {
        /// <summary>
        /// Splitting on both '?' and '&amp;' accepts a query with or without its leading '?'. For
        /// example, "?sv=1&amp;foo=2&amp;sig=x" becomes "?sv=1&amp;sig=x". Null or empty input
        /// comes back unchanged, and input with no matching part comes back as just "?".
        /// </summary>
        public static string AdjustSharedTokenQueryParts(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                string[] queryParts = value.Split(new char[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries);
                string[] validQueryParts =
                {
                    "sv=", "sr=", "st=", "si=", "se=", "sp=", "sig=", "api-version", "ss=", "srt=", "sip=", "spr="
                };
                // Matching is a case-insensitive prefix test, so "SIG=x" is kept too. The kept
                // parts stay in their input order.
                return "?" + string.Join("&", queryParts.Where(x =>
                {
                    foreach (string key in validQueryParts)
                    {
                        if (x.StartsWith(key, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                    return false;
                }));
            }
            return value;
        }


        public static string AdjustSharedToken(string value)
        {
            // Strings that Uri rejects, such as a relative or malformed address, come back
            // unchanged, as do URLs with an empty query.
            try
            {
                var uri = new Uri(value);
                if (!string.IsNullOrEmpty(uri.Query))
                {
                    return uri.GetLeftPart(UriPartial.Path) + AdjustSharedTokenQueryParts(uri.Query);
                }
            }
            catch (Exception)
            {
            }
            return value;
        }

        public static bool IsSharedAccess(IStorageAccount account)
        {
            // The type test guards the cast, so an account whose info is any other type reports
            // false.
            return (account.AccountInfo is StorageAccountInfo) && ((StorageAccountInfo)account.AccountInfo).IsSharedAccess;
        }
    }
}
