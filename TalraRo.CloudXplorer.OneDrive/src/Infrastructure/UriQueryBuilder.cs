/*
 * Collects query parameters by name and renders them as a query string, or merges them into an
 * existing Uri. Adding a name a second time replaces its earlier value. Output order follows the
 * dictionary's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    internal class UriQueryBuilder
    {
        private readonly Dictionary<string, string> m_parameters = new Dictionary<string, string>();

        /// <summary>
        /// Values are percent-escaped here but names are not; a null value renders as a bare name
        /// with no '='. Example: Add("a", "x y") then Add("b") gives "?a=x%20y&amp;b".
        /// </summary>
        public void Add(string name, string value = null)
        {
            if (value != null)
            {
                value = Uri.EscapeDataString(value);
            }
            m_parameters[name] = value;
        }

        /// <summary>
        /// Strips the leading '?' from ToString and appends the result after any existing query
        /// with '&amp;'. Example: a Uri with query "?x=1" plus parameter a=2 becomes "x=1&amp;a=2".
        /// </summary>
        internal Uri AddToUri(Uri uri)
        {
            var str = ToString();

            // Skip '?'
            if (str.Length > 1)
                str = str.Substring(1);

            var builder = new UriBuilder(uri);

            // UriBuilder.Query includes its leading '?', so that character is dropped before
            // joining.
            if (builder.Query != null && builder.Query.Length > 1)
                builder.Query = builder.Query.Substring(1) + '&' + str;
            else
                builder.Query = str;

            return builder.Uri;
        }

        public int Count
        {
            get { return m_parameters.Count; }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();

            foreach (var pair in m_parameters)
            {
                // The first pair is prefixed with '?' and each later pair with '&'.
                builder.Append(builder.Length == 0 ? '?' : '&');
                builder.Append(pair.Key);
                // An empty value renders like a null one, as the bare name.
                if (!string.IsNullOrEmpty(pair.Value))
                {
                    builder.Append('=');
                    builder.Append(pair.Value);
                }
            }

            return builder.ToString();
        }
    }
}
