/*
 * Turns HTTP responses from the management service into model objects. Each public method opens
 * the response stream and loads it through Response.GetXmlFromResponseStream, which also supplies
 * the namespace manager. It then selects entries with XPath queries and copies child values into
 * objects tied to the given subscription, and for definitions also to the given profile. Child
 * values are read as strings through XPathQueries.GetNodeStringValue, status text is compared with
 * "Enabled" ignoring case, and numbers and enums go through TryParse so a malformed value does not
 * throw. The class keeps no state, and each call disposes its response stream when it finishes.
 */
namespace TalraRo.AzureXplorer.Services.ManagementService
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Xml;

    using TalraRo.AzureXplorer.Common;

    /// <summary>
    /// Parses management XML responses into traffic profiles, affinity group contents and traffic
    /// definitions.
    /// </summary>
    internal static class TrafficProfileResponse
    {
        /// <summary>
        /// Builds one TrafficProfile per node matched by TrafficProfileQuery. The result is a new
        /// list, empty when nothing matches, and its order follows the document. For example, a
        /// Status of "enabled" sets Enabled to true, while "Disabled", a missing status or any
        /// other text sets it to false.
        /// </summary>
        public static IEnumerable<TrafficProfile> List(ISubscriptionProperties subscription, HttpWebResponse response)
        {
            var result = new List<TrafficProfile>();

            // The stream is disposed when this block ends, so every value is read from the
            // document inside it.
            using (var responseStream = response.GetResponseStream())
            {
                XmlNamespaceManager ns;
                // The namespace manager filled in here must be passed to every later query so that
                // the "ns:" prefixes resolve.
                var doc = Response.GetXmlFromResponseStream(responseStream, out ns);

                var entries = doc.SelectNodes(XPathQueries.TrafficProfileQuery, ns);
                foreach (XmlNode entry in entries)
                {
                    var name = XPathQueries.GetNodeStringValue(entry, "ns:Name", ns);
                    var domainName = XPathQueries.GetNodeStringValue(entry, "ns:DomainName", ns);
                    var status = XPathQueries.GetNodeStringValue(entry, "ns:Status", ns);

                    // Profiles with no name or no domain name are skipped rather than added half
                    // filled.
                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(domainName))
                        continue;

                    result.Add(new TrafficProfile(subscription, name)
                        {
                            DomainName = domainName,
                            Enabled = "Enabled".Equals(status, StringComparison.OrdinalIgnoreCase),
                        });
                }
            }

            return result;
        }

        /// <summary>
        /// Collects two separate node sets from the same document: first the hosted services, then
        /// the storage accounts. Both read their identifier from ServiceName and their address from
        /// Url, relative to each entry. The two lists may come back empty but are always created,
        /// so the returned properties never hold a null list.
        /// </summary>
        public static AffinityGroupProperties GetProperties(ISubscriptionProperties subscription, HttpWebResponse response)
        {
            var hostedServices = new List<HostedService>();
            var storageAccounts = new List<SubscriptionStorageAccount>();

            using (var responseStream = response.GetResponseStream())
            {
                XmlNamespaceManager ns;
                var doc = Response.GetXmlFromResponseStream(responseStream, out ns);
                var hosts = doc.SelectNodes(XPathQueries.HostedServiceQuery, ns);
                foreach (XmlNode hostEntry in hosts)
                {
                    var id = XPathQueries.GetNodeStringValue(hostEntry, "ns:ServiceName", ns);
                    var url = XPathQueries.GetNodeStringValue(hostEntry, "ns:Url", ns);

                    // Hosted services and storage accounts without a service name are dropped; a
                    // missing Url is kept as given.
                    if (string.IsNullOrEmpty(id))
                        continue;

                    hostedServices.Add(new HostedService(subscription, id)
                        {
                            Url = url
                        });
                }

                // Storage accounts are queried on the same parsed document after the hosted
                // services, using the same child element names.
                var accounts = doc.SelectNodes(XPathQueries.StorageAccountQuery, ns);
                foreach (XmlNode accountEntry in accounts)
                {
                    var id = XPathQueries.GetNodeStringValue(accountEntry, "ns:ServiceName", ns);
                    var url = XPathQueries.GetNodeStringValue(accountEntry, "ns:Url", ns);

                    if (string.IsNullOrEmpty(id))
                        continue;

                    storageAccounts.Add(new SubscriptionStorageAccount(subscription, id)
                        {
                            Url = url
                        });
                }

            }

            return new AffinityGroupProperties
                       {
                           HostedServices = hostedServices,
                           StorageAccounts = storageAccounts
                       };
        }

        /// <summary>
        /// Returns the version of the Definition element, or an empty string when the response has
        /// none.
        /// </summary>
        public static string CreateDefinition(HttpWebResponse response)
        {
           using (var responseStream = response.GetResponseStream())
            {
                XmlNamespaceManager ns;
                var doc = Response.GetXmlFromResponseStream(responseStream, out ns);

                // The path is relative to the document itself, so it only matches when Definition
                // is the top element of the response.
                var definition = doc.SelectSingleNode("ns:Definition", ns);
                if (definition != null)
                {
                    return XPathQueries.GetNodeStringValue(definition, "ns:Version", ns);
                }

                return string.Empty;
            }

        }

        /// <summary>
        /// Produces one TrafficDefinition per node matched by TrafficDefinitionQuery, each filled
        /// with its own monitors and endpoints. The TTL, policy and monitor status come from named
        /// queries in XPathQueries, while Version and Status are read from direct children of the
        /// entry. The num variable is reused by every int.TryParse below. Each result is used right
        /// after its call, because the next parse overwrites it, and it is set to 0 whenever
        /// parsing fails.
        /// </summary>
        public static IEnumerable<TrafficDefinition> ListDefinitions(
            ISubscriptionProperties subscription,
            TrafficProfile profile,
            HttpWebResponse response)
        {
            var result = new List<TrafficDefinition>();

            using (var responseStream = response.GetResponseStream())
            {
                XmlNamespaceManager ns;
                var doc = Response.GetXmlFromResponseStream(responseStream, out ns);

                var entries = doc.SelectNodes(XPathQueries.TrafficDefinitionQuery, ns);
                foreach (XmlNode entry in entries)
                {
                    var ttl = XPathQueries.GetNodeStringValue(entry, XPathQueries.TrafficDefinitionTtlQuery, ns);
                    var version = XPathQueries.GetNodeStringValue(entry, "ns:Version", ns);
                    var status = XPathQueries.GetNodeStringValue(entry, "ns:Status", ns);
                    var trafficPolicy = XPathQueries.GetNodeStringValue(entry, XPathQueries.TrafficDefinitionPolicyQuery, ns);
                    var monitorStatus = XPathQueries.GetNodeStringValue(entry, XPathQueries.TrafficDefinitionMonitorStatusQuery, ns);

                    var definition = new TrafficDefinition(subscription, profile)
                        {
                            Version = version,
                            IsEnabled = "Enabled".Equals(status, StringComparison.OrdinalIgnoreCase),
                        };

                    // Values that fail to parse leave the property at its default instead of
                    // failing the whole list.
                    int num;
                    // If the TTL text is, for example, "300", DnsTimeToLiveInSeconds becomes 300.
                    // Empty or non-numeric text leaves the property as the constructor set it.
                    if (int.TryParse(ttl, out num))
                        definition.DnsTimeToLiveInSeconds = num;

                    TrafficPolicy policy;
                    // This generic Enum.TryParse overload matches names case-sensitively, so a
                    // policy whose letter case differs from the enum member leaves Policy
                    // unchanged.
                    if (Enum.TryParse(trafficPolicy, out policy))
                        definition.Policy = policy;

                    TrafficMonitorStatus definitionStatus;
                    if (Enum.TryParse(monitorStatus, out definitionStatus))
                        definition.Status = definitionStatus;

                    // Monitors are selected relative to the current entry, so each definition
                    // receives only the monitor nodes under it.
                    foreach (XmlNode monitorEntry in entry.SelectNodes(
                        XPathQueries.TrafficDefinitionMonitorQuery,
                        ns))
                    {
                        var interval = XPathQueries.GetNodeStringValue(
                            monitorEntry,
                            "ns:IntervalInSeconds",
                            ns);
                        var timeout = XPathQueries.GetNodeStringValue(
                            monitorEntry,
                            "ns:TimeoutInSeconds",
                            ns);
                        var cfTolerated = XPathQueries.GetNodeStringValue(
                            monitorEntry,
                            "ns:ToleratedNumberOfFailures",
                            ns);
                        var protocol = XPathQueries.GetNodeStringValue(
                            monitorEntry,
                            "ns:Protocol",
                            ns);
                        var port = XPathQueries.GetNodeStringValue(
                            monitorEntry,
                            "ns:Port",
                            ns);
                        var httpOptionsVerb = XPathQueries.GetNodeStringValue(
                            monitorEntry,
                            XPathQueries.TrafficDefinitionMonitorHttpOptionsVerbQuery,
                            ns);
                        var relativePath = XPathQueries.GetNodeStringValue(
                            monitorEntry,
                            XPathQueries.TrafficDefinitionMonitorHttpOptionsRelativePathQuery,
                            ns);
                        var expectedCode = XPathQueries.GetNodeStringValue(
                            monitorEntry,
                            XPathQueries.TrafficDefinitionMonitorHttpOptionsExpectedStatusCodeQuery,
                            ns);

                        // Missing or unparsable monitor settings fall back to a 30 second
                        // interval, a 10 second timeout and 3 tolerated failures.
                        var monitor = new TrafficMonitor
                                          {
                                              IntervalInSeconds = int.TryParse(interval, out num) ? num : 30,
                                              TimeoutInSeconds = int.TryParse(timeout, out num) ? num : 10,
                                              ToleratedNumberOfFailures = int.TryParse(cfTolerated, out num) ? num : 3
                                          };

                        // Unlike interval, timeout and tolerated failures, Protocol and Port have
                        // no fallback here. When they do not parse, they stay as TrafficMonitor's
                        // initializer left them.
                        TrafficProtocol trafficProtocol;
                        if (Enum.TryParse(protocol, out trafficProtocol))
                            monitor.Protocol = trafficProtocol;

                        // The port is set only when the text parses, so "80" gives 80 while "http"
                        // keeps the existing value.
                        if (int.TryParse(port, out num))
                            monitor.Port = num;

                        // The verb and relative path are copied exactly as read, without any check
                        // against the protocol.
                        monitor.HttpVerb = httpOptionsVerb;
                        monitor.HttpRelativePath = relativePath;
                        // The expected status code defaults to 200 when absent or not a number.
                        monitor.ExpectedStatusCode = int.TryParse(expectedCode, out num) ? num : 200;

                        // This relies on TrafficDefinition creating its Monitors and Endpoints
                        // collections itself, because items are added to them directly.
                        definition.Monitors.Add(monitor);
                    }

                    // Endpoints keep their document order, because each one is appended as it is
                    // read.
                    foreach (XmlNode endpointEntry in entry.SelectNodes(
                            XPathQueries.TrafficDefinitionEndpointQuery,
                            ns))
                    {
                        var domainName = XPathQueries.GetNodeStringValue(
                            endpointEntry,
                            "ns:DomainName",
                            ns);
                        var status1 = XPathQueries.GetNodeStringValue(
                            endpointEntry,
                            "ns:Status",
                            ns);
                        var monitorStatus1 = XPathQueries.GetNodeStringValue(
                            endpointEntry,
                            "ns:MonitorStatus",
                            ns);

                        // An endpoint is enabled only when its Status equals "Enabled" ignoring
                        // case. DomainName is stored even when empty, unlike in List, which skips
                        // profiles that have no domain name.
                        var endPoint = new TrafficEndpoint
                                           {
                                               DomainName = domainName,
                                               IsEnabled = "Enabled".Equals(status1, StringComparison.OrdinalIgnoreCase)
                                           };

                        TrafficMonitorStatus definitionStatus1;
                        // The endpoint's monitor status uses the same case-sensitive enum matching
                        // as the definition-level status, and an unmatched value keeps the
                        // default.
                        if (Enum.TryParse(monitorStatus1, out definitionStatus1))
                            endPoint.Status = definitionStatus1;

                        definition.Endpoints.Add(endPoint);
                    }

                    // The definition is added only after its monitors and endpoints are attached,
                    // and the list keeps the order of the entries in the document.
                    result.Add(definition);
                }
            }

            return result;
        }
    }
}
