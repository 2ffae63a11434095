/*
 * Creates the HttpWebRequest objects used for storage calls, with one factory per HTTP verb. All
 * of them share CreateWebRequest for the URI, timeouts and the x-goog-date header. Callers add
 * their own headers and sign the request afterwards. GetRequestXml builds an XML request body in
 * memory.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    internal static class Request
    {
        /// <summary>
        /// A query builder is applied only when it holds parameters, so a null or empty builder
        /// leaves the URI unchanged. Both timeouts are 10 minutes (600,000 ms). x-goog-date is the
        /// current UTC time in RFC 1123 form, formatted with the invariant culture so it does not
        /// vary with locale.
        /// </summary>
        private static HttpWebRequest CreateWebRequest(Uri uri, UriQueryBuilder builder)
        {
            if (builder == null)
            {
                builder = new UriQueryBuilder();
            }

            var request = WebRequest.CreateHttp(builder.Count > 0 ? builder.AddToUri(uri) : uri);

            var timeout = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;
            request.Timeout = request.ReadWriteTimeout = timeout;
            request.Headers.Add("x-goog-date", DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture));

            return request;
        }

        /// <summary>
        /// The callback writes the body. The end of the document is written and flushed even if the
        /// callback throws. The stream is rewound to 0 so it can be sent from the start.
        /// </summary>
        public static Stream GetRequestXml(HttpWebRequest request, Action<XmlWriter> callback)
        {
            var result = new MemoryStream();

            var stream = result;
            var settings = new XmlWriterSettings { Encoding = new UpperCaseUTF8Encoding() };
            using (var xmlWriter = XmlWriter.Create(stream, settings))
            {
                xmlWriter.WriteStartDocument();
                try
                {

                    callback(xmlWriter);
                }
                finally
                {
                    xmlWriter.WriteEndDocument();
                    xmlWriter.Flush();
                }
            }

            result.Seek(0, SeekOrigin.Begin);

            return result;
        }

        public static HttpWebRequest Delete(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "DELETE";

            return request;
        }

        public static HttpWebRequest Head(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "HEAD";

            return request;
        }

        public static HttpWebRequest Post(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "POST";

            return request;
        }

        public static HttpWebRequest Put(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "PUT";
            // A PUT starts with zero content length, so a bodiless PUT, such as a copy or a
            // metadata rewrite, is valid as created.
            request.ContentLength = 0;

            return request;
        }

        public static HttpWebRequest Get(Uri uri, UriQueryBuilder builder = null)
        {
            var request = CreateWebRequest(uri, builder);
            request.Method = "GET";

            return request;
        }

        // Writes the encoding name as upper-case 'UTF-8' instead of .NET's lower case.
        private class UpperCaseUTF8Encoding : UTF8Encoding
        {
            public override string WebName
            {
                // The parameterless base constructor gives no byte-order mark, so the output
                // starts directly with the XML declaration.
                get { return base.WebName.ToUpperInvariant(); }
            }
        }
    }
}
