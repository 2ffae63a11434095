/*
 * Creates HttpWebRequest objects for the storage and management services with the shared headers
 * already set. Each public verb method calls CreateWebRequest and then sets the HTTP method.
 * CreateWebRequest appends the query from a UriQueryBuilder, adds x-ms-version and x-ms-date, and
 * adjusts the proxy. AddMetadata adds metadata headers, and GetRequestXml builds an XML body in
 * memory that is returned to the caller rather than written to the request.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Xml;
using TalraRo.AzureXplorer.Services.Properties;

namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// Creates an HttpWebRequest based on a type, URL and API
    /// </summary>
    internal static class Request
    {
        /// <summary>
        /// Creates the HTTP web request.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="builder">The builder.</param>
        /// <param name="version">The version.</param>
        private static HttpWebRequest CreateWebRequest(Uri uri, UriQueryBuilder builder, string version)
        {
            // An empty version is rejected with ArgumentNullException, the same as a null one.
            if (string.IsNullOrEmpty(version)) throw new ArgumentNullException("version");

            // A null builder means no query string is added to the URI.
            if (builder == null)
                builder = new UriQueryBuilder();

            var request = (HttpWebRequest)WebRequest.Create(builder.AddToUri(uri));
            request.Headers.Add("x-ms-version", version);
            // The date is taken when the request is created, so a request held for a long time
            // before sending carries an older timestamp.
            request.Headers.Add("x-ms-date", DateTimeHelper.ConvertDateTimeToHttpString(DateTime.UtcNow));

            if (request.Proxy != null)
            {
                // A proxy that bypasses this host is dropped so the request goes directly.
                if (request.Proxy.IsBypassed(uri))
                    request.Proxy = null;
                else
                {
                    // Otherwise, the resolved proxy address is wrapped in a new WebProxy that uses
                    // the user's default credentials, and the request itself also sends default
                    // credentials.
                    var address = request.Proxy.GetProxy(uri);
                    request.Proxy = new WebProxy(address) { UseDefaultCredentials = true };
                    request.UseDefaultCredentials = true;
                }
            }

            return request;
        }

        private static void AddMetadata(HttpWebRequest request, string name, string value)
        {
            // Empty values are rejected, so every key in the collection given to the public
            // overload needs a non-empty value.
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
            // The value is URI-escaped, so "a b" becomes "a%20b". Response.GetMetadata unescapes
            // values when metadata is read back.
            request.Headers.Add("x-ms-meta-" + name, Uri.EscapeDataString(value));
        }

        public static void AddMetadata(this HttpWebRequest request, NameValueCollection metadata)
        {
            // The NameValueCollection indexer joins repeated values for one key with commas into a
            // single header value.
            foreach (var key in metadata.AllKeys)
                AddMetadata(request, key, metadata[key]);
        }

        /// <summary>
        /// Wraps passed action in code that creates XML content for a request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="writeCallback">The action to apply to the MemoryStream containing the data.</param>
        /// <returns>The stream with the data</returns>
        public static Stream GetRequestXml(this HttpWebRequest request, Action<XmlWriter> writeCallback)
        {
            var outputStream = new MemoryStream();

            // The writer is disposed before the stream is rewound, which flushes all output.
            // XmlWriter.Create leaves the MemoryStream open by default.
            using (var writer = XmlWriter.Create(outputStream, new XmlWriterSettings { Encoding = System.Text.Encoding.UTF8 }))
            {
                writer.WriteStartDocument();
                writeCallback.Invoke(writer);
                writer.WriteEndDocument();
                writer.Flush();
            }

            // Rewinding lets the caller copy the body from its first byte.
            outputStream.Seek(0, SeekOrigin.Begin);
      
            return outputStream;
        }

        public static HttpWebRequest Delete(Uri uri, UriQueryBuilder builder, string version)
        {
            var request = CreateWebRequest(uri, builder, version);
            request.Method = "DELETE";
            return request;
        }

        public static HttpWebRequest Head(Uri uri, UriQueryBuilder builder, string version)
        {
            var request = CreateWebRequest(uri, builder, version);
            request.Method = "HEAD";
            return request;
        }

        public static HttpWebRequest Post(Uri uri, UriQueryBuilder builder, string version)
        {
            var request = CreateWebRequest(uri, builder, version);
            request.Method = "POST";
            return request;
        }

        /// <summary>
        /// PUT web requests require a ContentLength of at least 0 or else they will fail.
        /// </summary>
        public static HttpWebRequest Put(Uri uri, UriQueryBuilder builder, string version)
        {
            var request = CreateWebRequest(uri, builder, version);
            request.Method = "PUT";
            // A caller that then writes a body must first set ContentLength to the body's size,
            // because HttpWebRequest refuses more bytes than declared.
            request.ContentLength = 0;
            return request;
        }

        public static HttpWebRequest Get(Uri uri, UriQueryBuilder builder, string version)
        {
            var request = CreateWebRequest(uri, builder, version);
            request.Method = "GET";
            return request;
        }
    }
}
