/*
 * Parses key=value pairs from a URI's fragment, or from its query string when there is no
 * fragment, into a dictionary with URL-decoded values.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace TalraRo.CloudXplorer.Azure.DataLake.Helpers
{
    static class UrlHelper
    {
        public static IDictionary<string, string> GetQueryOptions(Uri resultUri)
        {
            string[] options = null;

            var dictionary = new Dictionary<string, string>();

            // A fragment takes precedence over the query: for a URI ending in #code=a%20b&state=1
            // the dictionary holds code = "a b" and state = "1".
            int fragmentIndex = resultUri.AbsoluteUri.IndexOf("#", StringComparison.Ordinal);
            if (fragmentIndex > 0 && fragmentIndex < resultUri.AbsoluteUri.Length + 1)
            {
                options = resultUri.AbsoluteUri.Substring(fragmentIndex + 1).Split(new[] { '&' });
            }
            else if (fragmentIndex < 0 && !String.IsNullOrEmpty(resultUri.Query))
            {
                options = resultUri.Query.TrimStart(new[] {'?'}).Split(new[] { '&' });
            }

            if (options != null)
            {
                foreach (string token in options)
                {
                    if (!String.IsNullOrEmpty(token))
                    {
                        string[] t = token.Split(new[] { '=' });
                        // Keys are not decoded and must be unique, since Add throws on a repeated
                        // key.
                        dictionary.Add(t[0], WebUtility.UrlDecode(t[1]));
                    }
                }
            }

            return dictionary;
        }
    }
}
