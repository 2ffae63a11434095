namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Parameters to a query string.
    /// </summary>
    internal class UriQueryBuilder
    {
        /// <summary>
        /// Names are unique. Adding a name again replaces its value, and the order of the output
        /// follows dictionary enumeration.
        /// </summary>
        private Dictionary<string, string> m_parameters = new Dictionary<string, string>();

        /// <summary>
        /// Adds the specified name and formated value to a URL query string.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="args">The format arguments.</param>
        public void AddFormat(string name, string value, params object[] args)
        {
            // The value is formatted first and encoded after. For example, "'{0}' in parents" with
            // "a b" becomes "%27a+b%27+in+parents".
            Add(name, string.Format(value, args));
        }

        /// <summary>
        /// Adds the specified name and value to a URL query string.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void Add(string name, string value = null)
        {
            // Values are URL-encoded here, so callers pass raw text. Names are never encoded.
            if (value != null) { value = WebUtility.UrlEncode(value); }
            m_parameters[name] = value;
        }

        /// <summary>
        /// Adds the builder's parameters to a URI.
        /// </summary>
        /// <param name="uri">The uri.</param>
        internal Uri AddToUri(Uri uri)
        {
            string query = ToString();
            // Drops the leading '?' that ToString adds. An empty builder stays "".
            if (query.Length > 1)
            {
                query = query.Substring(1);
            }

            var builder = new UriBuilder(uri);
            // UriBuilder.Query returns its text with the leading '?'. That '?' is stripped before
            // the new parameters are joined with '&', because setting Query adds a '?' of its own.
            // For example, "?x=1" plus "q=2" gives "?x=1&q=2".
            if (builder.Query != null && builder.Query.Length > 1)
            {
                builder.Query = builder.Query.Substring(1) + "&" + query;
            }
            else
            {
                builder.Query = query;
            }

            return builder.Uri;
        }

        /// <summary>
        /// The number of parameters.
        /// </summary>
        public int Count
        {
            get { return m_parameters.Count; }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var builder = new StringBuilder();

            foreach(var parameter in m_parameters)
            {
                builder.Append(builder.Length == 0 ? '?' : '&');
                builder.Append(parameter.Key);

                // A null or empty value writes the name alone, with no '='. For example, {a:null,
                // b:"1"} gives "?a&b=1".
                if (!string.IsNullOrEmpty(parameter.Value))
                {
                    builder.Append('=');
                    builder.Append(parameter.Value);
                }
            }

            return builder.ToString();
        }
    }
}
