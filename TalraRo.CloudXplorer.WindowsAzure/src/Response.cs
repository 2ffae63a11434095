using System;
using System.Net;
using System.Collections.Specialized;
using System.Xml;
using System.IO;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// A static class containing helper methods used in reading Http web responses.
    /// </summary>
    static class Response
    {
        /// <summary>
        /// Gets the XML document from response stream.
        /// </summary>
        /// <param name="stream">The response stream.</param>
        /// <returns>The created <see cref="XmlDocument"/>.</returns>
        public static XmlDocument GetXmlFromResponseStream(Stream stream)
        {
            // The namespace manager is discarded; callers that query with the "ns" or "sqlns"
            // prefixes need the other overload.
            XmlNamespaceManager ns;
            return GetXmlFromResponseStream(stream, out ns);
        }

        /// <summary>
        /// Gets the XML document from response stream.
        /// </summary>
        /// <param name="stream">The response stream.</param>
        /// <param name="ns">The namespace manager for the created xml document.</param>
        /// <returns>The created <see cref="XmlDocument"/>.</returns>
        public static XmlDocument GetXmlFromResponseStream(Stream stream, out XmlNamespaceManager ns)
        {
            var document = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the reply are never
            // fetched while loading.
            document.XmlResolver = null;
            try
            {
                document.Load(stream);
                // The manager must share the document's name table so prefixed XPath queries match
                // its element names.
                ns = new XmlNamespaceManager(document.NameTable);
                ns.AddNamespace("ns", "http://schemas.microsoft.com/windowsazure");
                ns.AddNamespace("sqlns", "http://schemas.microsoft.com/sqlazure/2010/12/");
                return document;
            }
            catch (XmlException e)
            {
                // Malformed XML becomes a server error with status 0, since no HTTP status is
                // available at this level.
                throw new AzureServerException(
                    AzureErrorCode.ServiceBadResponse, Error.InvalidResponse, (HttpStatusCode)0, e);
            }
        }

        /// <summary>
        /// Gets the <see cref="NameValueCollection"/> of metadata values from an Http web response.
        /// </summary>
        /// <param name="response">The web response.</param>
        /// <param name="prefix">The matched prefix for metadata.</param>
        /// <returns>The collection of metadata.</returns>
        public static NameValueCollection GetMetadata(HttpWebResponse response, string prefix)
        {
            // Each matching header key is returned with this many leading characters removed, so
            // the prefix itself never appears in the result.
            var prefixLength = prefix.Length;
            var result = new NameValueCollection();

            var headers = response.Headers;
            for (var i = 0; i < headers.Count; i++)
            {
                var key = headers.GetKey(i);

                // The prefix match ignores case, but the remainder of the key keeps the casing
                // sent by the server.
                if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    var values = headers.GetValues(key);
                    for (var j = 0; j < values.Length; j++)
                    {
                        // Values are unescaped here, so callers see decoded text; a header with
                        // several values yields several entries under one name.
                        result.Add(key.Substring(prefixLength), Uri.UnescapeDataString(values[j]));
                    }
                }
            }

            return result;
        }
    }
}
