using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Xml;
using TalraRo.AzureXplorer.Services.Properties;

namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// Creates objects based on a service response
    /// </summary>
    internal static class Response
    {
        /// <summary>
        /// Gets the XML document from response stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public static XmlDocument GetXmlFromResponseStream(Stream stream)
        {
            // For callers that only need the document; the namespace manager is discarded.
            XmlNamespaceManager ns;
            return GetXmlFromResponseStream(stream, out ns);
        }

        /// <summary>
        /// Gets the XML document from response stream
        /// </summary>
        /// <param name="stream">The response stream.</param>
        /// <param name="ns">The XML namespace manager</param>
        /// <returns>The loaded XmlDocument</returns>
        public static XmlDocument GetXmlFromResponseStream(Stream stream, out XmlNamespaceManager ns)
        {
            var document = new XmlDocument();
            // With no resolver, external DTDs and entities in the reply are never fetched.
            document.XmlResolver = null;
            try
            {
                document.Load(stream);

                ns = new XmlNamespaceManager(document.NameTable);
                // The prefixes "ns" and "sqlns" are what XPath queries on these documents must
                // use.
                ns.AddNamespace("ns", "http://schemas.microsoft.com/windowsazure");
                ns.AddNamespace("sqlns", "http://schemas.microsoft.com/sqlazure/2010/12/");

                return document;
            }
            catch (XmlException e)
            {
                // Invalid XML becomes AzureServerException with ServiceBadResponse and a zero
                // status code. Because this throws, ns is never returned unassigned.
                throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Resources.Error_InvalidResponse, default(HttpStatusCode), e);
            }
        }

        /// <summary>
        /// Gets the metadata from an HTTP webresponse using the specified prefix.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns>The name/value collection of metadata items</returns>
        public static NameValueCollection GetMetadata(HttpWebResponse response, string prefix)
        {
            // Matching ignores case, but the rest of the key keeps its case. For example, prefix
            // "x-ms-meta-" and header "x-ms-meta-Owner" give the key "Owner". An empty prefix
            // matches every header and keeps the full key.
            var prefixLength = prefix.Length;
            var result = new NameValueCollection();

            var headers = response.Headers;
            for (var i = 0; i < headers.Count; i++)
            {
                var key = headers.GetKey(i);

                if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    var values = headers.GetValues(key);

                    // Each value is added separately and unescaped, undoing the escaping that
                    // Request.AddMetadata applies.
                    for (var j = 0; j < values.Length; j++)
                        result.Add(key.Substring(prefixLength), Uri.UnescapeDataString(values[j]));
                }
            }

            return result;
        }
    }
}
