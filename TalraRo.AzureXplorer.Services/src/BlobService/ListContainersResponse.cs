/*
 * Parses a container listing XML document into ContainerProperties objects plus the continuation
 * marker. The static factory loads the stream, then walks every node matched by the container
 * query. It reads the name, ETag and last-modified time from each node and wraps the list and
 * marker in a response object whose properties cannot be set from outside.
 */
namespace TalraRo.AzureXplorer.Services.BlobService
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using TalraRo.AzureXplorer.Services.Properties;

    internal class ListContainersResponse
    {
        public ListContainersResponse(IEnumerable<ContainerProperties> containers, string nextMarker)
        {
            this.Containers = containers;
            this.NextMarker = nextMarker;
        }

        public IEnumerable<ContainerProperties> Containers { get; private set; }

        public string NextMarker { get; private set; }

        internal static ListContainersResponse CreateContainersResponseFromStream(Stream stream)
        {
            var doc = new XmlDocument();
            // External resolution is turned off so loading the document does not fetch referenced
            // DTDs or entities.
            doc.XmlResolver = null;
            try
            {
                doc.Load(stream);
            }
            catch (XmlException e)
            {
                // Malformed XML becomes a bad-response server error carrying a zero status code
                // and the parse error as its inner exception.
                throw new AzureServerException(
                    AzureErrorCode.ServiceBadResponse,
                    Resources.Error_InvalidResponse,
                    (System.Net.HttpStatusCode)0,
                    e);
            }

            var containers = new List<ContainerProperties>();
            XmlNodeList containerNodes = doc.SelectNodes(XPathQueries.ContainerQuery);

            foreach (XmlNode node in containerNodes)
            {
                string url = XPathQueries.GetNodeStringValue(node, "Url");
                string name = XPathQueries.GetNodeStringValue(node, "Name");
                // A container without a Properties child still gets an entry, with a null ETag and
                // no last-modified time.
                XmlNode properties = node.SelectSingleNode("Properties");
                var lastModified = properties != null ? XPathQueries.GetNodeHttpDateTimeValue(properties, "Last-Modified") : null;
                var etag = properties == null ? null : XPathQueries.GetNodeStringValue(properties, "Etag");

                var container = new ContainerProperties(name)
                {
                    ETag = etag,
                };

                // LastModifiedUtc is set only when a date came back, so the property otherwise
                // keeps its default.
                if (lastModified.HasValue)
                {
                    container.LastModifiedUtc = lastModified.Value;
                }

                containers.Add(container);
            }

            string nextMarker = XPathQueries.GetNodeStringValue(doc, XPathQueries.NextMarkerQuery);

            return new ListContainersResponse(containers, nextMarker);
        }
    }
}
