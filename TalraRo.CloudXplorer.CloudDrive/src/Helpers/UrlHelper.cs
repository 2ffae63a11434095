/*
 * Parses name=value pairs from a redirect URI, reading the fragment after '#' when there is one
 * and the query string otherwise, and URL-decodes each value.
 */
namespace TalraRo.CloudXplorer.CloudDrive.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Net;

    internal static class UrlHelper
    {
        public static IDictionary<string, string> GetQueryOptions(Uri resultUri)
        {
            string[] parts = null;

            var dictionary = new Dictionary<string, string>();

            var anchor = resultUri.AbsoluteUri.IndexOf("#", StringComparison.Ordinal);

            if (anchor > 0 && anchor < resultUri.AbsoluteUri.Length + 1)
            {
                parts = resultUri.AbsoluteUri.Substring(anchor + 1).Split(new char[] { '&' });
            }
            else if (anchor < 0 && !String.IsNullOrEmpty(resultUri.Query))
            {
                // The query string is read only when the URI has no '#'.
                parts = resultUri.Query.TrimStart(new char[] { '?' }).Split(new char[] { '&' });
            }

            if (parts != null)
            {
                foreach (var part in parts)
                {
                    // Empty pieces, as produced by "&&" or a trailing '&', are skipped.
                    if (!String.IsNullOrEmpty(part))
                    {
                        var values = part.Split(new char[] { '=' });

                        // Dictionary.Add throws ArgumentException if the same name appears twice.
                        dictionary.Add(values[0], WebUtility.UrlDecode(values[1]));
                    }
                }
            }

            return dictionary;
        }
    }
}
