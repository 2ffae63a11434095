using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using System.Net;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// Helper class for canonicalizing a message for use with shared key authentication.
    /// </summary>
    internal static class MessageCanonicalizer
    {
        // helper class to build canonicalized messages
        private class CanonicalizedString
        {
            public string Value
            {
                get
                {
                    return _CanonicalizedString.ToString();
                }
            }

            private StringBuilder _CanonicalizedString = new StringBuilder();

            // constructor
            public CanonicalizedString(string initialElement)
            {
                this._CanonicalizedString.Append(initialElement);
            }

            // append to the string
            public void AppendCanonicalizedElement(string element)
            {
                _CanonicalizedString.Append("\n");
                _CanonicalizedString.Append(element);
            }
        }

        /// <summary>
        /// Takes a HttpWebRequest and generates a canonicalized string for shared key authentication
        /// </summary>
        /// <param name="request">The request to canonicalize</param>
        /// <param name="accountName">The name of the storage account</param>
        /// <returns>The canonicalized string</returns>
        public static string CanonicalizeHttpRequest(HttpWebRequest request, string accountName)
        {
            return CanonicalizeHttpRequest(request.Address, accountName, request.Method, request.ContentLength, string.Empty, request.Headers);
        }
        private static string GetHeaderValue(NameValueCollection headers, string name)
        {
            string[] values = GetHeaderValues(headers, name);
            // A header with several values is treated like a missing one and gives an empty line.
            if (values.Length != 1)
            {
                return String.Empty;
            }

            return values[0];
        }

        private static String[] GetHeaderValues(NameValueCollection headers, string name)
        {
            // HttpHeaders.GetValues will return null if the key does not exist in the collection            
            string[] values = headers.GetValues(name);
            if (values == null)
            {
                return new string[0];
            }
            else
            {
                return values;
            }
        }

        /// <summary>
        /// Builds the string to sign, one element per line: the verb, the eleven fixed header
        /// values in list order, the sorted x-ms- headers, then the canonical resource.
        /// </summary>
        private static String CanonicalizeHttpRequest(Uri address, string accountName, String method, long contentLength, string date, NameValueCollection headers)
        {
            // New CanonicalizedString with initial verb provided by the caller.
            CanonicalizedString canonicalizedString = new CanonicalizedString(method);

            ///////////////////////////////////////////////////////////
            // Construct the headers part of the canonicalized string.
            ///////////////////////////////////////////////////////////

            string[] notAllowedHeadersInStringToSign = new string[] {
                    "Content-Encoding",
                    "Content-Language",
                    "Content-Length",
                    "Content-MD5",
                    "Content-Type",
                    "Date",
                    "If-Modified-Since",
                    "If-Match",
                    "If-None-Match",
                    "If-Unmodified-Since",
                    "Range"
            };

            // The order of this list is part of the signed format. Every entry yields a line even
            // when the header is absent, so reordering or dropping one changes the signature.
            foreach (string headerName in notAllowedHeadersInStringToSign)
            {
                // Trimming makes a header of only spaces count as empty. Content-Length then falls
                // back to the contentLength argument: 512 gives "512", and -1 (the HttpWebRequest
                // default when unset) gives an empty line.
                string value = GetHeaderValue(headers, headerName).Trim();

                // Always include the Content-Length header even if it's empty
                if (string.Compare(headerName, "Content-Length", StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.IsNullOrEmpty(value) && method != "GET" && method != "HEAD")
                {
                    // The value should be empty if the contentlength is negative
                    value = contentLength < 0 ? String.Empty : contentLength.ToString(CultureInfo.InvariantCulture);
                }

                canonicalizedString.AppendCanonicalizedElement(value);
            }

            // search for all headers which match the x-ms- prefix
            List<string> xmsHeadersStringToSign = new List<string>();
            // Names are lowercased before the prefix test, so "X-MS-Date" also qualifies. Values
            // are later looked up by the lowercased name, which relies on the header collection
            // ignoring key case.
            foreach (string header in headers.Keys.Cast<string>().Select(k => k.ToLowerInvariant()))
            {
                if (header.StartsWith("x-ms-", StringComparison.Ordinal))
                {
                    xmsHeadersStringToSign.Add(header);
                }
            }

            // sorting of absoluteSnippet names should be done at string format
            xmsHeadersStringToSign.Sort();

            // These values will be cleared with every loop. The base value is an empty string since the line needs to end with a newline and not concat the next snippet.
            StringBuilder absoluteSnippet = new StringBuilder();
            string seperator = ":";
            foreach (string elementName in xmsHeadersStringToSign)
            {
                // Reset for each header; otherwise the previous header's text and a comma
                // separator would carry into this line.
                absoluteSnippet.Length = 0;
                seperator = ":";

                absoluteSnippet.Append(elementName);

                // Several values share one line, for example "x-ms-meta-a:1,2". Embedded CRLFs are
                // removed and leading spaces are trimmed from each value.
                foreach (string headerValue in GetHeaderValues(headers, elementName))
                {
                    absoluteSnippet
                        .Append(seperator)
                        .Append(headerValue.Replace("\r\n", String.Empty).TrimStart());

                    // After the firs append the seperator needs to become a comma, separating stuff on the same line
                    seperator = ",";
                }

                canonicalizedString.AppendCanonicalizedElement(absoluteSnippet.ToString());
            }

            string resource = GetCanonicalizedResource(address, accountName);
            canonicalizedString.AppendCanonicalizedElement(resource);

            return canonicalizedString.Value;
        }

        private static NameValueCollection ParseQueryString(string value)
        {
            NameValueCollection result = new NameValueCollection();
            // Only name=value pairs after "?" or "&" match, so a parameter without "=" is never
            // signed, and a value stops at "#". Names and values are unescaped before signing.
            MatchCollection matches = Regex.Matches(value, @"[\?&](([^&=]+)=([^&=#]*))", RegexOptions.IgnoreCase);

            foreach (Match match in matches)
            {
                result.Add(Uri.UnescapeDataString(match.Groups[2].Value), Uri.UnescapeDataString(match.Groups[3].Value));
            }

            return result;
        }

        private static string GetCanonicalizedResource(Uri address, string accountName)
        {
            //////////////////////////////////////////////////////////////////////////////////////
            // CanonicalizedResource is the Uri.AbsolutePath, qualified by the account name,
            // followed by the query string args, sorted, one arg per line.

            //////////////////////////////////////////////////////////////////////////////////////
            // 1. Qualify the Uri.AbsolutePath with the account name.
            StringBuilder resourceString = new StringBuilder("/");
            // For example, account "acct" with path "/c/b.txt" gives "/acct/c/b.txt".
            resourceString.Append(accountName);
            resourceString.Append(address.AbsolutePath);

            // 2. For each query parameter, convert the parameter name to lower case 
            // and add it to the CanonicalizedResource like so:
            // 	<newline>parameter-name:parameter-value
            NameValueCollection queryVariables = ParseQueryString(address.Query);
            // A NameValueCollection enumerates distinct keys, so a repeated parameter appears
            // once, carrying all of its values.
            List<string> sortedQueryVariables = queryVariables.Cast<string>().ToList();
            sortedQueryVariables.Sort(delegate(string x, string y)
            {
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
            });

            foreach (string item in sortedQueryVariables)
            {
                string[] values = queryVariables.GetValues(item);
                // Repeated values are sorted case-insensitively and joined with commas:
                // "?comp=b&comp=a" gives "comp:a,b".
                Array.Sort(values, delegate(string x, string y)
                {
                    return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
                });

                resourceString.Append("\n");
                // Only the name is lowercased; values keep their case.
                resourceString.Append(item.ToLowerInvariant());
                resourceString.Append(":");
                resourceString.Append(string.Join(",", values));
            }
            return resourceString.ToString();
        }
    }
}
