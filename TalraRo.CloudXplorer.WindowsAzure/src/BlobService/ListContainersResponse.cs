/*
 * Parses the XML body of a container listing into a ListContainersResponse. The stream is loaded
 * into an XmlDocument, and each node matched by XPathQueries.ContainerQuery becomes a
 * ContainerProperties built from its Name and its optional Properties child. The next marker is
 * read from the whole document after the loop. Malformed XML reaches callers as an
 * AzureServerException, not an XmlException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    internal class ListContainersResponse
    {
        internal static ListContainersResponse CreateContainersResponseFromStream(
            Stream stream)
        {
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities that the
            // response refers to.
            xmldoc.XmlResolver = null;
            try
            {
                xmldoc.Load(stream);
            }
            catch (XmlException ex)
            {
                // No HTTP status is known here, so the default value (0) is passed and the parse
                // error is kept as the inner exception.
                throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Error.InvalidResponse, default(System.Net.HttpStatusCode), ex);                                
            }

            List<ContainerProperties> containers = new List<ContainerProperties>();
            XmlNodeList nodes = xmldoc.SelectNodes(XPathQueries.ContainerQuery);

            foreach (XmlNode node in nodes)
            {
                
                String containerurl = XPathQueries.GetNodeStringValue(node, "Url");
                String containerName = XPathQueries.GetNodeStringValue(node, "Name");

                XmlNode containerPropertiesNode = node.SelectSingleNode("Properties");

                // A container node without a Properties child leaves both the date and the ETag
                // null, and the container is still listed by name.
                DateTime? lastModified = containerPropertiesNode == null ? null : XPathQueries.GetNodeHttpDateTimeValue(containerPropertiesNode, "Last-Modified");
                String containerETag = containerPropertiesNode == null ? null : XPathQueries.GetNodeStringValue(containerPropertiesNode, "Etag");

                ContainerProperties cProperties = new ContainerProperties(containerName) { ETag = containerETag };
                // LastModifiedUtc is set only when a date was parsed; otherwise it keeps whatever
                // ContainerProperties starts with.
                if (lastModified.HasValue)
                {
                    cProperties.LastModifiedUtc = lastModified.Value;
                }

                containers.Add(cProperties);
            }

            // The query runs against the document root, not a container node.
            String nextMarker = XPathQueries.GetNodeStringValue(xmldoc, XPathQueries.NextMarkerQuery);

            return new ListContainersResponse(containers, nextMarker);
        }

        public ListContainersResponse(IEnumerable<ContainerProperties> containers, String nextMarker)
        {
            this.Containers = containers;
            this.NextMarker = nextMarker;
        }

        public IEnumerable<ContainerProperties> Containers { get; private set; }

        public String NextMarker { get; private set; }
    }
}
