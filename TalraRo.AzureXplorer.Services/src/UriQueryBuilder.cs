namespace TalraRo.AzureXplorer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Provides a mechanism for constructing a Uri from its components.
    /// </summary>
    internal class UriQueryBuilder
    {
        /// <summary>
        /// The query parameters.
        /// </summary>
        private Dictionary<string, string> parameters = new Dictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UriQueryBuilder"/> class.
        /// </summary>
        public UriQueryBuilder()
        {
        }

        /// <summary>
        /// Adds a parameter with the given name with its value escaped and encoded using the default encoding (UTF-8).
        /// </summary>
        /// <param name="name">Name of the parameter to add.</param>
        /// <param name="value">Value of the parameter to add.</param>
        public void Add(string name, string value)
        {
            // Values are escaped when added; null is kept and later written as a bare "name=".
            if (value != null)
            {
                value = Uri.EscapeDataString(value);
            }

            // Adding the same name twice throws because the dictionary keys must be unique.
            this.parameters.Add(name, value);
        }

        /// <summary>
        /// Adds a query to a Uri by combining any existing query with the current query parameter list.
        /// </summary>
        /// <param name="uri">The original Uri</param>
        /// <returns>New Uri with the current query added</returns>
        internal Uri AddToUri(Uri uri)
        {
            // Construct new query
            string addedQuery = this.ToString();
            // Strips the leading "?" from ToString; for "?a=1" this gives "a=1".
            if (addedQuery.Length > 1)
            {
                addedQuery = addedQuery.Substring(1);
            }

            // Add any original query from the URI
            UriBuilder uriBuilder = new UriBuilder(uri);
            // UriBuilder.Query includes its own leading "?", which is removed before appending so
            // the result does not get "??".
            if (uriBuilder.Query != null && uriBuilder.Query.Length > 1)
            {
                uriBuilder.Query = uriBuilder.Query.Substring(1) + "&" + addedQuery;
            }
            else
            {
                uriBuilder.Query = addedQuery;
            }

            // Return the current query added to any existing one
            return uriBuilder.Uri;
        }

        /// <summary>
        /// Returns a string representation of the current query.
        /// </summary>
        /// <returns>String representation of the query.</returns>
        public override string ToString()
        {
            StringBuilder queryBuilder = new StringBuilder();
            foreach (KeyValuePair<string, string> nameValue in this.parameters)
            {
                // The first pair starts with "?" and the rest with "&", in dictionary order.
                queryBuilder.Append(queryBuilder.Length == 0 ? "?" : "&");
                queryBuilder.Append(nameValue.Key);
                queryBuilder.Append("=");

                // Leaving a key with no value will result in an error from 
                // the server because the service expects that a reserved parameter that does 
                // not have a value supplied will contain a default value.
                // For example, the 'restype' parameter on a Get Blob request has a 
                // default value of 'blob'. Therefore, we avoid adding an empty value to the query string.
                if (!string.IsNullOrEmpty(nameValue.Value))
                {
                    queryBuilder.Append(nameValue.Value);
                }
            }

            return queryBuilder.ToString();
        }
    }
}
