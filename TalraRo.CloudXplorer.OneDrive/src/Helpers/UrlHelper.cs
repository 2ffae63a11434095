/*
 * Parses key=value pairs from a redirect URI into a dictionary. It reads the fragment after '#'
 * when there is one, and the query string otherwise. Values are URL-decoded, and empty pairs from
 * "&&" or a trailing '&' are skipped.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace TalraRo.CloudXplorer.OneDrive.Helpers
{
    internal static class UrlHelper
    {
        public static IDictionary<string, string> GetQueryOptions(Uri resultUri)
        {
            string[] fragments = null;
            Dictionary<string, string> options = new Dictionary<string, string>();
            int len = resultUri.AbsoluteUri.IndexOf("#", StringComparison.Ordinal);
            if (len > 0 && len < resultUri.AbsoluteUri.Length + 1)
            {
                fragments = resultUri.AbsoluteUri.Substring(len + 1).Split('&');
            }
            else
            if (len < 0 && !string.IsNullOrEmpty(resultUri.Query))
            {
                fragments = resultUri.Query.TrimStart('?').Split('&');
            }
            if (fragments != null)
            {
                foreach (string fragment in fragments)
                {
                    if (!string.IsNullOrEmpty(fragment))
                    {
                        string[] fields = fragment.Split('=');
                        // For example, "#code=x%20y&state=1" yields code → "x y" and state → "1".
                        // Splitting "a=b=c" stores "b", because only the second part is kept.
                        options.Add(fields[0], WebUtility.UrlDecode(fields[1]));
                    }
                }
            }
            return (options);
        }
    }
}
