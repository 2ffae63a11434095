namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    using System;
    using System.Net;

    /// <summary>
    /// Request for working with Google Drive.
    /// </summary>
    internal static class Request
    {
        private static HttpWebRequest CreateWebRequest(Uri uri, UriQueryBuilder builder)
        {
            // A null builder is treated the same as one with no parameters.
            if (builder == null)
            {
                builder = new UriQueryBuilder();
            }

            // An empty builder leaves the URI untouched, so an existing query on it is kept as it
            // is.
            var request = WebRequest.CreateHttp(builder.Count > 0 ? builder.AddToUri(uri) : uri);
            // The connect and the read/write timeouts are both 10 minutes, which is 600000 ms.
            request.ReadWriteTimeout = request.Timeout = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;
            return request;
        }

        /// <summary>
        /// Creates a request using the DELETE method.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <param name="builder">Query string builder.</param>
        /// <returns>
        /// The request.
        /// </returns>
        public static HttpWebRequest Delete(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "DELETE";
            return request;
        }

        /// <summary>
        /// Creates a request using the HEAD method.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <param name="builder">Query string builder.</param>
        /// <returns>
        /// The request.
        /// </returns>
        public static HttpWebRequest Head(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "HEAD";
            return request;
        }

        /// <summary>
        /// Creates a request using the POST method.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <param name="builder">Query string builder.</param>
        /// <returns>
        /// The request.
        /// </returns>
        public static HttpWebRequest Post(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "POST";
            return request;
        }

        /// <summary>
        /// Creates a request using the PATCH method.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <param name="builder">Query string builder.</param>
        /// <returns>
        /// The request.
        /// </returns>
        public static HttpWebRequest Patch(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "PATCH";
            // These requests send no body. Setting the length to 0 sends an explicit
            // Content-Length: 0 header.
            request.ContentLength = 0;
            return request;
        }

        /// <summary>
        /// Creates a request using the PUT method.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <param name="builder">Query string builder.</param>
        /// <returns>
        /// The request.
        /// </returns>
        public static HttpWebRequest Put(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "PUT";
            // Same as Patch: no body, with Content-Length fixed at 0.
            request.ContentLength = 0;
            return request;
        }

        /// <summary>
        /// Creates a request using the GET method.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <param name="builder">Query string builder.</param>
        /// <returns>
        /// The request.
        /// </returns>
        public static HttpWebRequest Get(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "GET";
            return request;
        }
    }
}
