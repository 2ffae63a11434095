using System;
using System.Collections.Generic;
using System.Text;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    /// <summary>
    /// Builds query part of Uri.
    /// </summary>
    internal class UriQueryBuilder
    {
        /// <summary>
        /// One entry per name: adding a name again replaces its earlier value.
        /// </summary>
        private Dictionary<string, string> m_parameters = new Dictionary<string, string>();

        /// <summary>
        /// Adds parameter.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public void Add(string name, string value = null)
        {
            // Only the value is escaped; names go into the query as given.
            if (value != null)
                value = Uri.EscapeDataString(value);

            m_parameters[name] = value;
        }

        /// <summary>
        /// Adds query to Uri.
        /// </summary>
        /// <param name="uri">The source Uri.</param>
        /// <returns>Result uri.</returns>
        internal Uri AddToUri(Uri uri)
        {
            string query = ToString();

            // Drops the leading '?' from ToString; an empty query stays empty.
            if (query.Length > 1)
                query = query.Substring(1);
            
            var builder = new UriBuilder(uri);
            // UriBuilder.Query returns text starting with '?', so Length > 1 means an existing
            // query to append to, e.g. "?a=1" plus "b=2" gives "a=1&b=2".
            if (builder.Query != null && builder.Query.Length > 1)
                builder.Query = builder.Query.Substring(1) + "&" + query;
            else
                builder.Query = query;

            return builder.Uri;
        }

        /// <summary>
        /// Gets the number of parameters.
        /// </summary>
        public int Count
        {
            get { return m_parameters.Count; }
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>String presentation of the object.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach ( var pair in m_parameters )
            {
                // The first parameter gets '?', later ones '&', e.g. "?prefix=x&delimiter=%2F".
                builder.Append( builder.Length == 0 ? '?' : '&' );
                builder.Append( pair.Key );
                // A null or empty value writes the bare name without '=', as in "?acl".
                if ( !string.IsNullOrEmpty( pair.Value ) )
                {
                    builder.Append( '=' );
                    builder.Append( pair.Value );
                }
            }
            return builder.ToString();
        }
    }
}
