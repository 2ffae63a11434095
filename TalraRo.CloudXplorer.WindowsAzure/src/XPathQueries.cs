/*
 * Collects XPath expressions for the XML bodies returned by the storage service, plus helpers that
 * read a named node under a result as a string, date or number. Each query is built by joining its
 * parts with a slash. The helpers all go through GetNodeStringValue and return null when the node
 * is absent, empty or cannot be parsed.
 */
using System;
using System.Xml;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    internal static class XPathQueries
    {
        /// <summary>
        /// The two leading empty parts produce a leading double slash. Joining empty, empty,
        /// QueueMessagesList and QueueMessage yields //QueueMessagesList/QueueMessage, which
        /// matches those elements anywhere in the document, not only at the root.
        /// </summary>
        internal static readonly string MessageQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "QueueMessagesList",
            "QueueMessage");

        internal static readonly string QueueQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "EnumerationResults",
            "Queues",
            "Queue");

        internal static readonly string CommitedBlockQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "BlockList",
            "CommittedBlocks",
            "Block");

        internal static readonly string UncommitedBlockQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "BlockList",
            "UncommittedBlocks",
            "Block");

        internal static readonly string NextMarkerQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "EnumerationResults",
            "NextMarker");

        internal static readonly string PageListQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "PageList",
            "PageRange");

        internal static readonly string StorageServicePropertiesLoggingQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "StorageServiceProperties",
            "Logging");

        internal static readonly string StorageServicePropertiesMetricsQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "StorageServiceProperties",
            "Metrics");

        internal static readonly string ContainerQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "EnumerationResults",
            "Containers",
            "Container");

        internal static readonly string BlobPrefixQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "EnumerationResults",
            "Blobs",
            "BlobPrefix");

        internal static readonly string BlobQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "EnumerationResults",
            "Blobs",
            "Blob");

        internal static readonly string ContainerSharedAccessPolicyQuery = string.Join("/",
            string.Empty,
            string.Empty,
            "SignedIdentifiers",
            "SignedIdentifier");

        internal static string GetNodeStringValue(XmlNode node, string name, XmlNamespaceManager ns)
        {
            // When ns is null, the overload without a namespace manager is used, so prefixed names
            // can only be resolved by passing ns.
            XmlNode temp = (ns == null) ? node.SelectSingleNode(name) :
                node.SelectSingleNode(name, ns);

            // Only the first child's value is returned, which is the text of an element such as
            // <Name>abc</Name>. An element with no children, like <Name/>, gives null, and so does
            // a first child that is itself an element, since element nodes have no Value.
            if (temp != null && temp.FirstChild != null)
            {
                return temp.FirstChild.Value;
            }

            return null;
        }

        internal static string GetNodeStringValue(XmlNode node, string name)
        {
            return GetNodeStringValue(node, name, null);
        }

        private static DateTime? GetNodeDateTimeValue(XmlNode node, string name,
            bool isoType)
        {
            string value = GetNodeStringValue(node, name);
            DateTime? result;
            // true selects TryGetDateTimeFromIsoString and false selects
            // TryGetDateTimeFromHttpString. A failed parse gives null rather than whatever result
            // holds. The string is always read without a namespace manager.
            bool success = isoType ? DateTimeHelper.TryGetDateTimeFromIsoString(value, out result) :
                DateTimeHelper.TryGetDateTimeFromHttpString(value, out result);

            return success ? new DateTime?(result.Value) : null;
        }

        public static DateTime? GetNodeIsoDateTimeValue(XmlNode node, string name)
        {
            return GetNodeDateTimeValue(node, name, true);
        }

        public static DateTime? GetNodeHttpDateTimeValue(XmlNode node, string name)
        {
            return GetNodeDateTimeValue(node, name, false);
        }

        public static long? GetNodeLongValue(XmlNode node, string name)
        {
            string value = GetNodeStringValue(node, name);
            long result;
            // long.TryParse uses the current culture and integer style, so "42" or " -7 " parse,
            // while "1,000" or a number beyond the long range gives null.
            if (!string.IsNullOrEmpty(value) && long.TryParse(value, out result))
            {
                return result;
            }

            return null;
        }
    }
}
