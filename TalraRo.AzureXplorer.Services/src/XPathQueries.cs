using System;
using System.Xml;

namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// XPath queries for the storage replies (no namespace) and the management replies (prefixes
    /// "ns" and "sqlns" of Response.GetXmlFromResponseStream), with helpers that read child values.
    /// Queries on a document start with "//"; the Traffic Manager, role and instance queries are
    /// relative to the node they are evaluated on.
    /// </summary>
    internal static class XPathQueries
    {
        // Storage services
        internal const string MessageQuery = "//QueueMessagesList/QueueMessage";
        internal const string QueueQuery = "//EnumerationResults/Queues/Queue";
        internal const string CommitedBlockQuery = "//BlockList/CommittedBlocks/Block";
        internal const string UncommitedBlockQuery = "//BlockList/UncommittedBlocks/Block";
        internal const string NextMarkerQuery = "//EnumerationResults/NextMarker";
        internal const string PageListQuery = "//PageList/PageRange";
        internal const string StorageServicePropertiesLoggingQuery = "//StorageServiceProperties/Logging";
        internal const string StorageServicePropertiesMetricsQuery = "//StorageServiceProperties/Metrics";
        internal const string ContainerQuery = "//EnumerationResults/Containers/Container";
        internal const string BlobPrefixQuery = "//EnumerationResults/Blobs/BlobPrefix";
        internal const string BlobQuery = "//EnumerationResults/Blobs/Blob";
        internal const string SharedAccessPolicyQuery = "//SignedIdentifiers/SignedIdentifier";

        // Service management
        internal const string AffinityGroupQuery = "//ns:AffinityGroup";
        internal const string LocationsQuery = "//ns:Locations/ns:Location";
        internal const string OperationQuery = "/ns:Operation";
        internal const string HostedServiceQuery = "//ns:HostedServices/ns:HostedService";
        internal const string HostedServiceCertificateQuery = "//ns:Certificates/ns:Certificate";
        internal const string DeploymentQuery = "/ns:Deployment";
        internal const string RoleQuery = "ns:RoleList/ns:Role";
        internal const string RoleInstanceQuery = "ns:RoleInstanceList/ns:RoleInstance";
        internal const string StorageAccountQuery = "//ns:StorageServices/ns:StorageService";
        internal const string StorageAccountPropertiesQuery = "/ns:StorageService/ns:StorageServiceProperties";
        internal const string StorageAccountKeysQuery = "/ns:StorageService/ns:StorageServiceKeys";

        // SQL Azure management
        internal const string SqlAzureServerNameQuery = "/sqlns:ServerName";
        internal const string SqlAzureServerQuery = "//sqlns:Servers/sqlns:Server";
        internal const string SqlAzureFirewallRuleQuery = "//sqlns:FirewallRules/sqlns:FirewallRule";

        // Traffic Manager
        internal const string TrafficProfileQuery = "//ns:Profiles/ns:Profile";
        internal const string TrafficDefinitionQuery = "//ns:Definitions/ns:Definition";
        internal const string TrafficDefinitionTtlQuery = "ns:DnsOptions/ns:TimeToLiveInSeconds";
        internal const string TrafficDefinitionPolicyQuery = "ns:Policy/ns:LoadBalancingMethod";
        internal const string TrafficDefinitionMonitorStatusQuery = "ns:Policy/ns:MonitorStatus";
        internal const string TrafficDefinitionEndpointQuery = "ns:Policy/ns:Endpoints/ns:Endpoint";
        internal const string TrafficDefinitionMonitorQuery = "ns:Monitors/ns:Monitor";
        internal const string TrafficDefinitionMonitorHttpOptionsVerbQuery = "ns:HttpOptions/ns:Verb";
        internal const string TrafficDefinitionMonitorHttpOptionsRelativePathQuery = "ns:HttpOptions/ns:RelativePath";
        internal const string TrafficDefinitionMonitorHttpOptionsExpectedStatusCodeQuery = "ns:HttpOptions/ns:ExpectedStatusCode";

        /// <summary>
        /// The text of the first match, or null when nothing matches, the element is empty or its
        /// first child is an element. A null ns evaluates the query without namespaces.
        /// </summary>
        internal static string GetNodeStringValue(XmlNode node, string name, XmlNamespaceManager ns = null)
        {
            XmlNode temp = ns == null ? node.SelectSingleNode(name) : node.SelectSingleNode(name, ns);

            if (temp != null && temp.FirstChild != null)
            {
                return temp.FirstChild.Value;
            }

            return null;
        }

        /// <summary>
        /// A missing or unparsable value gives null.
        /// </summary>
        private static DateTime? GetNodeDateTimeValue(XmlNode node, string name, bool isoType)
        {
            string value = GetNodeStringValue(node, name);
            DateTime? result;
            bool success = isoType ? DateTimeHelper.TryGetDateTimeFromIsoString(value, out result) :
                DateTimeHelper.TryGetDateTimeFromHttpString(value, out result);

            return success ? result : null;
        }

        public static DateTime? GetNodeIsoDateTimeValue(XmlNode node, string name)
        {
            return GetNodeDateTimeValue(node, name, true);
        }

        public static DateTime? GetNodeHttpDateTimeValue(XmlNode node, string name)
        {
            return GetNodeDateTimeValue(node, name, false);
        }

        /// <summary>
        /// A missing, non-numeric or out-of-range value gives null.
        /// </summary>
        public static long? GetNodeLongValue(XmlNode node, string name)
        {
            string value = GetNodeStringValue(node, name);
            long result;
            if (!string.IsNullOrEmpty(value) && long.TryParse(value, out result))
            {
                return result;
            }

            return null;
        }
    }
}
