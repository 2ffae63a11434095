/*
 * Parses a queue listing returned by the queue service into QueueProperties objects plus the
 * marker for the next page. Malformed XML is reported as an AzureServerException with a
 * bad-response code rather than as an XmlException.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TalraRo.AzureXplorer.Services.QueueService {
    internal class ListQueuesResponse {
        public ListQueuesResponse(IEnumerable<QueueProperties> queues, string nextMarker) {
            Queues = queues;
            NextMarker = nextMarker;
        }

        public IEnumerable<QueueProperties> Queues { get; private set; }

        public string NextMarker { get; private set; }

        internal static ListQueuesResponse CreateQueuesResponseFromStream(Stream stream) {
            var document = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the response are not
            // fetched.
            document.XmlResolver = null;
            try {
                document.Load(stream);
            } catch (XmlException e) {
                // No HTTP status is available at this point, so the default status value is
                // passed.
                throw new AzureServerException(
                    AzureErrorCode.ServiceBadResponse,
                    Properties.Resources.Error_InvalidResponse,
                    default(System.Net.HttpStatusCode),
                    e);
            }
            List<QueueProperties> queues = new List<QueueProperties>();
            XmlNodeList nodeList = document.SelectNodes(XPathQueries.QueueQuery);
            foreach (XmlNode node in nodeList) {
                string url = XPathQueries.GetNodeStringValue(node, "Url");
                string name = XPathQueries.GetNodeStringValue(node, "Name");
                // Only the name is kept. Each node matched by the query adds one entry, and no
                // matches give an empty list.
                QueueProperties queue = new QueueProperties(name);
                queues.Add(queue);
            }
            string nextMarker = XPathQueries.GetNodeStringValue(document, XPathQueries.NextMarkerQuery);
            return new ListQueuesResponse(queues, nextMarker);
        }
    }
}
