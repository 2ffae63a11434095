/*
 * Builds the newline-joined strings that shared-key signing is computed over, from an
 * HttpWebRequest's method, selected headers and address. The public entry points unpack the
 * request and pass its parts to private builders. These fill a CanonicalizedString with fixed
 * header slots, then lowercased and sorted x-ms- headers where used, then a resource string made
 * from the account name, the path and query parameters. The table form keeps only the comp query
 * parameter, the general form keeps every parameter, and the SharedKeyLite form signs just the
 * date and the table resource.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace TalraRo.AzureXplorer.Services {

    internal static class MessageCanonicalizer {
        private static string CanonicalizeTableHttpRequest(Uri address, string accountName, string method, long contentLength, string date, NameValueCollection headers) {
            // The method is the first element and every later element is preceded by a newline, so
            // an absent header still yields an empty line and the slot positions stay fixed.
            var canonicalizedString = new CanonicalizedString(method);

            string[] contentHeaders = new[] {"Content-MD5", "Content-Type", "x-ms-date"};

            foreach (string header in contentHeaders) {
                // GetHeaderValue returns an empty string when the header is missing or has several
                // values, so Trim never sees null.
                string headerValue = GetHeaderValue(headers, header).Trim();

                // special case work around for Content-Length
                if (String.Compare(header, "Content-Length", StringComparison.OrdinalIgnoreCase) == 0 && String.IsNullOrEmpty(headerValue) && method != "GET" && method != "HEAD")
                    headerValue = contentLength < 0
                                      ? string.Empty
                                      : contentLength.ToString(CultureInfo.InvariantCulture);

                canonicalizedString.AppendCanonicalizedElement(headerValue);
            }

            canonicalizedString.AppendCanonicalizedElement(GetTableCanonicalizedResource(address, accountName));

            return canonicalizedString.Value;
        }

        private static string CanonicalizeHttpRequest(Uri address, string accountName, string method, long contentLength, string date, NameValueCollection headers) {
            var canonicalizedString = new CanonicalizedString(method);

            // Each slot lands at a fixed position, so reordering or removing a name here changes
            // every signature built by this method.
            string[] contentHeaders = new[] {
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

            foreach (string header in contentHeaders) {
                string headerValue = GetHeaderValue(headers, header).Trim();

                // special case work around for Content-Length
                if (String.Compare(header, "Content-Length", StringComparison.OrdinalIgnoreCase) == 0 && String.IsNullOrEmpty(headerValue) && method != "GET" && method != "HEAD")
                    headerValue = contentLength < 0
                                      ? string.Empty
                                      : contentLength.ToString(CultureInfo.InvariantCulture);

                // For a non-GET, non-HEAD request with no Content-Length header, the slot is
                // filled from the request's ContentLength instead. A negative length, which
                // HttpWebRequest reports when it is unset, gives an empty slot; a length of 512
                // gives "512".
                canonicalizedString.AppendCanonicalizedElement(headerValue);
            }

            var msHeaders = new List<string>();
            // Keys are lowercased before the prefix test, so X-MS-Date and x-ms-date both qualify
            // and are written in lowercase.
            foreach (string key in headers.Keys.Cast<string>().Select(k => k.ToLowerInvariant())) {
                if (key.StartsWith("x-ms-", StringComparison.Ordinal)) {
                    msHeaders.Add(key);
                }
            }
            // Sorting puts the custom headers in a fixed order that does not depend on the order
            // in which they were added.
            msHeaders.Sort();

            var sb = new StringBuilder();
            foreach (string key in msHeaders) {
                sb.Length = 0;
                string separator = ":";
                sb.Append(key);
                foreach (string value in GetHeaderValues(headers, key)) {
                    // Multiple values are joined with commas after the first colon, with CRLFs
                    // removed and leading whitespace trimmed. For example, x-ms-meta-a with values
                    // v1 and v2 gives x-ms-meta-a:v1,v2.
                    sb.Append(separator).Append(value.Replace("\r\n", String.Empty).TrimStart());
                    separator = ",";
                }
                canonicalizedString.AppendCanonicalizedElement(sb.ToString());
            }

            string canonicalizedResource = GetCanonicalizedResource(address, accountName);
            canonicalizedString.AppendCanonicalizedElement(canonicalizedResource);

            return canonicalizedString.Value;
        }

        private static string GetTableCanonicalizedResource(Uri address, string accountName) {
            // The result is /account/path, plus ?comp=value when a comp parameter exists. For
            // example, account acct, path /Tables and query ?comp=acl give /acct/Tables?comp=acl;
            // any other query parameters are left out.
            var str = new StringBuilder("/");
            str.Append(accountName);
            str.Append(address.AbsolutePath);

            NameValueCollection queryString = HttpUtility.ParseQueryString(address.Query);

            string queryComponent = queryString["comp"];
            if (queryComponent != null) {
                str.Append("?");
                str.Append("comp");
                str.Append("=");
                str.Append(queryComponent);
            }

            return str.ToString();
        }

        private static string GetCanonicalizedResource(Uri address, string accountName) {
            var str = new StringBuilder("/");
            str.Append(accountName);
            str.Append(address.AbsolutePath);

            NameValueCollection values = HttpUtility.ParseQueryString(address.Query);

            var keys = values.Keys.Cast<string>().ToList();
            // Keys are sorted ignoring case, and each value list is sorted the same way, so the
            // output does not depend on query order. For example, path /q1 with
            // ?Include=metadata&comp=list under account acct gives /acct/q1, a newline, comp:list,
            // a newline, then include:metadata.
            keys.Sort((x, y) => String.Compare(x, y, StringComparison.OrdinalIgnoreCase));

            foreach (var key in keys) {
                var queryValues = values.GetValues(key);
                Array.Sort(queryValues, (x, y) => String.Compare(x, y, StringComparison.OrdinalIgnoreCase));
                str.Append("\n");
                str.Append(key.ToLowerInvariant());
                str.Append(":");
                str.Append(String.Join(",", queryValues));
            }

            return str.ToString();
        }

        private static string GetHeaderValue(NameValueCollection headers, string name) {
            string[] values = GetHeaderValues(headers, name);
            // A header that occurs more than once yields an empty string here, the same as a
            // missing one.
            return (values.Length != 1) ? string.Empty : values[0];
        }

        private static string[] GetHeaderValues(NameValueCollection headers, string name) {
            string[] values = headers.GetValues(name);
            if (values == null)
                return new string[0];
            return values;
        }

        public static string CanonicalizeTableHttpRequest(HttpWebRequest request, string accountName) {
            return CanonicalizeTableHttpRequest(request.Address, accountName, request.Method, request.ContentLength, String.Empty, request.Headers);
        }

        public static string CanonicalizeHttpRequest(HttpWebRequest request, string accountName) {
            return CanonicalizeHttpRequest(request.Address, accountName, request.Method, request.ContentLength, String.Empty, request.Headers);
        }

        public static string ConvertDateTimeToHttpString(DateTime dateTime) {
            return DateTimeHelper.ConvertDateTimeToHttpString(dateTime);
        }

        /// <summary>
        /// SharedKeyLite for the table service signs the date, then the table resource.
        /// </summary>
        public static string CanonicalizeHttpRequestForSharedKeyLite(HttpWebRequest request, string accountName, string date) {
            // For example, date D with resource /acct/Tables gives D, a newline, then
            // /acct/Tables.
            var canonicalizedString = new CanonicalizedString(date);
            canonicalizedString.AppendCanonicalizedElement(GetTableCanonicalizedResource(request.Address, accountName));
            return canonicalizedString.Value;
        }

        /// <summary>
        /// Accumulates elements with a newline before each appended one; for example, GET followed
        /// by an empty element and then x gives GET, newline, newline, x.
        /// </summary>
        private class CanonicalizedString {
            private readonly StringBuilder _CanonicalizedString = new StringBuilder();

            public CanonicalizedString(string initialElement) {
                _CanonicalizedString.Append(initialElement);
            }

            public string Value {
                get { return _CanonicalizedString.ToString(); }
            }

            public void AppendCanonicalizedElement(string element) {
                _CanonicalizedString.Append("\n");
                _CanonicalizedString.Append(element);
            }
        }
    }
}
