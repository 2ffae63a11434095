/*
 * Cleans up shared access URIs by keeping only recognised query parameters, and reads
 * shared-access and secondary-endpoint flags from an account's info object. AdjustSharedToken
 * parses the URI, keeps everything up to the path, and passes the query to
 * AdjustSharedTokenQueryParts for filtering.
 */
using System;
using System.Linq;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.Helpers
{
    internal static class AccountHelper
    {
        #region Methods
        public static string AdjustSharedTokenQueryParts(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Splitting on both '?' and '&' with empty entries removed means the leading '?'
                // of a query yields no part; for example "?sv=x&foo=1&sig=y" gives "sv=x", "foo=1"
                // and "sig=y".
                var parts = value.Split(new[] {'?', '&'}, StringSplitOptions.RemoveEmptyEntries);
                // Matching is a case-insensitive prefix test, so entries without '=' such as "tn"
                // or "spk" also accept any part starting with those letters.
                var validQueryParts = new[] { "sv=", "st=", "si=", "se=", "sp=", "sig=", "tn", "spk", "srk", "epk", "erk", "api-version", "ss=", "srt=", "sip=", "spr=" };

                // Continuing the example, the result is "?sv=x&sig=y". If no part matches, the
                // result is just "?".
                return '?' + string.Join("&", parts.Where(x => validQueryParts.Any(p => x.StartsWith(p, StringComparison.OrdinalIgnoreCase))));
            }

            // A null or empty value is returned unchanged.
            return value;
        }

        public static string AdjustSharedToken(string value)
        {
            try
            {
                // The Uri constructor throws for relative or malformed strings, and the catch then
                // returns the input untouched.
                var uri = new Uri(value);

                if (!string.IsNullOrEmpty(uri.Query))
                {
                    return uri.GetLeftPart(UriPartial.Path) + AdjustSharedTokenQueryParts(uri.Query);
                }
            }
            catch (Exception)
            {
                // ignore
            }

            return value;
        }

        public static bool IsSharedAccess(IStorageAccount account)
        {
            return account.AccountInfo is StorageAccountInfo &&
                   ((StorageAccountInfo)account.AccountInfo).IsSharedAccess;
        }

        public static bool IsSecondaryEndpoint(IStorageAccount account)
        {
            // && binds tighter than ||, so each type test pairs with its own flag. Any other info
            // type gives false.
            return account.AccountInfo is StorageAccountInfo &&
                   ((StorageAccountInfo) account.AccountInfo).UseSecondaryEndpoint ||
                   account.AccountInfo is DevStorageAccountInfo &&
                   ((DevStorageAccountInfo) account.AccountInfo).UseSecondaryEndpoint;
        }
        #endregion

        #region Variables
        public static string[] AnalyticsTables = new[] { "$MetricsHourPrimaryTransactionsBlob", "$MetricsHourSecondaryTransactionsBlob", "$MetricsHourPrimaryTransactionsTable", "$MetricsHourSecondaryTransactionsTable", "$MetricsHourPrimaryTransactionsQueue", "$MetricsHourSecondaryTransactionsQueue", "$MetricsMinutePrimaryTransactionsBlob", "$MetricsMinuteSecondaryTransactionsBlob", "$MetricsMinutePrimaryTransactionsTable", "$MetricsMinuteSecondaryTransactionsTable", "$MetricsMinutePrimaryTransactionsQueue", "$MetricsMinuteSecondaryTransactionsQueue", "$MetricsCapacityBlob" };
        #endregion
    }
}
