/*
 * Turns XML bodies from service management responses into model objects: an asynchronous operation
 * status, a single deployment with its role instances, hosted service certificates, and hosted
 * services. Every public method opens the response stream in a using block and passes it to
 * Response.GetXmlFromResponseStream, which returns the document and its namespace manager. It then
 * selects nodes with XPathQueries and reads child values with the "ns" prefix. GetDeployment
 * leaves node parsing to the private ParseDeployment. The list methods drop entries that lack
 * their required fields, while the single-item methods return null when the expected node is
 * absent.
 */
namespace TalraRo.AzureXplorer.Services.ManagementService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;
    using System.Text;
    using System.Xml;
    using TalraRo.AzureXplorer.Common;

    /// <summary>
    /// Parses responses from the service management API.
    /// </summary>
    internal static class HostedServiceResponse
    {
        /// <summary>
        /// Gets the operation status from a response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>An instance of <see cref="AsyncOperationStatus"/>.</returns>
        public static AsyncOperationStatus GetOperationStatus(HttpWebResponse response)
        {
            using (var stream = response.GetResponseStream())
            {
                XmlNamespaceManager ns;
                // The namespace manager returned here is what the "ns:" prefixed queries below are
                // evaluated against.
                XmlDocument doc = Response.GetXmlFromResponseStream(stream, out ns);
                XmlNode operationNode = doc.SelectSingleNode(XPathQueries.OperationQuery, ns);

                // Stays null when the document has no operation node, so the caller receives null
                // rather than an exception for such a body.
                AsyncOperationStatus operationStatus = null;
                if (operationNode != null)
                {
                    // Get operation status data
                    string id = XPathQueries.GetNodeStringValue(operationNode, "ns:ID", ns);
                    // This is parsed below with a case-sensitive Enum.Parse, so the text must
                    // match an OperationStatus member name exactly; a null, empty or unmatched
                    // value makes Enum.Parse throw.
                    string stateString = XPathQueries.GetNodeStringValue(operationNode, "ns:Status", ns);
                    string httpStatusCode = XPathQueries.GetNodeStringValue(operationNode, "ns:HttpStatusCode", ns);

                    // Set operation status
                    operationStatus = new AsyncOperationStatus
                    {
                        RequestId = id,
                        Status = (OperationStatus)Enum.Parse(typeof(OperationStatus), stateString)
                    };

                    // The HTTP status code element is optional. When it is empty, HttpStatusCode
                    // keeps its default; otherwise it is parsed with invariant culture, so "200"
                    // becomes 200 whatever the thread's locale.
                    if (!string.IsNullOrEmpty(httpStatusCode))
                    {
                        operationStatus.HttpStatusCode = int.Parse(httpStatusCode, NumberFormatInfo.InvariantInfo);
                    }

                    // Error stays unset unless the operation node has an Error child; its code and
                    // message are copied as read.
                    XmlNode errorNode = operationNode.SelectSingleNode("ns:Error", ns);
                    if (errorNode != null)
                    {
                        // Set error if available
                        string code = XPathQueries.GetNodeStringValue(errorNode, "ns:Code", ns);
                        string message = XPathQueries.GetNodeStringValue(errorNode, "ns:Message", ns);
                        operationStatus.Error = new ExtendedErrorInformation
                        {
                            ErrorCode = code,
                            ErrorMessage = message
                        };
                    }
                }

                return operationStatus;
            }
        }

        /// <summary>
        /// Parses the specified deployment node.
        /// </summary>
        /// <param name="deploymentNode">The deployment node.</param>
        /// <param name="ns">The XML namespace manager.</param>
        /// <param name="subscription">The subscription.</param>
        /// <param name="hostedService">The hosted service.</param>
        /// <returns>An instance of <see cref="Deployment"/>.</returns>
        private static Deployment ParseDeployment(XmlNode deploymentNode, XmlNamespaceManager ns, ISubscriptionProperties subscription, HostedService hostedService)
        {
            // Each field is read as raw text first, and conversions happen in the initializer
            // below, so a malformed value throws before any Deployment is returned.
            string name = XPathQueries.GetNodeStringValue(deploymentNode, "ns:Name", ns);
            string deploymentSlot = XPathQueries.GetNodeStringValue(deploymentNode, "ns:DeploymentSlot", ns);
            string privateId = XPathQueries.GetNodeStringValue(deploymentNode, "ns:PrivateID", ns);
            string label = XPathQueries.GetNodeStringValue(deploymentNode, "ns:Label", ns);
            string url = XPathQueries.GetNodeStringValue(deploymentNode, "ns:Url", ns);
            string configuration = XPathQueries.GetNodeStringValue(deploymentNode, "ns:Configuration", ns);
            string status = XPathQueries.GetNodeStringValue(deploymentNode, "ns:Status", ns);
            string upgradeDomainCount = XPathQueries.GetNodeStringValue(deploymentNode, "ns:UpgradeDomainCount", ns);
            string locked = XPathQueries.GetNodeStringValue(deploymentNode, "ns:Locked", ns);
            string rollbackAllowed = XPathQueries.GetNodeStringValue(deploymentNode, "ns:RollbackAllowed", ns);

            // Label and Configuration are Base64 text decoded as UTF-8, so a missing or non-Base64
            // value throws from Convert.FromBase64String. Slot and Status are parsed ignoring
            // case. The two flags are true only for the text "true" in any casing, and any other
            // or missing value gives false.
            Deployment deployment = new Deployment(subscription, hostedService, name)
            {
                Url = url,
                PrivateId = privateId,
                Label = Encoding.UTF8.GetString(Convert.FromBase64String(label)),
                Slot = (DeploymentSlot)Enum.Parse(typeof(DeploymentSlot), deploymentSlot, true),
                Configuration = Encoding.UTF8.GetString(Convert.FromBase64String(configuration)),
                Status = (DeploymentStatus)Enum.Parse(typeof(DeploymentStatus), status, true),
                IsLocked = "true".Equals(locked, StringComparison.OrdinalIgnoreCase),
                RollbackAllowed = "true".Equals(rollbackAllowed, StringComparison.OrdinalIgnoreCase),
            };

            // UpgradeDomainCount keeps its default when the element is missing or empty; otherwise
            // a value such as "5" parses to 5 using invariant culture.
            if (!string.IsNullOrEmpty(upgradeDomainCount))
            {
                deployment.UpgradeDomainCount = int.Parse(upgradeDomainCount, NumberFormatInfo.InvariantInfo);
            }

            // Role OS versions are collected before the instances are read so each instance can be
            // matched to its role. Keys compare case-insensitively under the current culture, so
            // "WebRole1" and "webrole1" share one entry.
            Dictionary<string, string> roles = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            var roleNodes = deploymentNode.SelectNodes(XPathQueries.RoleQuery, ns);
            foreach (XmlNode roleNode in roleNodes)
            {
                string roleName = XPathQueries.GetNodeStringValue(roleNode, "ns:RoleName", ns);
                string osVersion = XPathQueries.GetNodeStringValue(roleNode, "ns:OsVersion", ns);

                // Roles without a name are skipped. A repeated name overwrites the earlier entry,
                // so the last OS version read for that name wins.
                if (!string.IsNullOrEmpty(roleName))
                {
                    roles[roleName] = osVersion;
                }
            }

            var instanceNodes = deploymentNode.SelectNodes(XPathQueries.RoleInstanceQuery, ns);
            foreach (XmlNode roleInstanceNode in instanceNodes)
            {
                string roleName = XPathQueries.GetNodeStringValue(roleInstanceNode, "ns:RoleName", ns);
                string instanceName = XPathQueries.GetNodeStringValue(roleInstanceNode, "ns:InstanceName", ns);
                string instanceStatus = XPathQueries.GetNodeStringValue(roleInstanceNode, "ns:InstanceStatus", ns);
                string instanceSize = XPathQueries.GetNodeStringValue(roleInstanceNode, "ns:InstanceSize", ns);

                // The instance's operating system comes from the role map, keyed by the instance's
                // RoleName, not from the instance node itself.
                string operatingSystem = string.Empty;
                roles.TryGetValue(roleName, out operatingSystem);
                // Instances are not filtered the way roles are. Every instance node becomes a
                // RoleInstance, and its status text must name a RoleInstanceStatus member, case
                // ignored, or Enum.Parse throws.
                deployment.RoleInstances.Add(
                    new RoleInstance(instanceName)
                    {
                        RoleName = roleName,
                        OperatingSystem = operatingSystem,
                        Size = instanceSize,
                        Status = (RoleInstanceStatus)Enum.Parse(typeof(RoleInstanceStatus), instanceStatus, true)
                    });
            }

            return deployment;
        }

        /// <summary>
        /// Gets the deployment.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="hostedService">The hosted service.</param>
        /// <param name="response">The response.</param>
        /// <returns>An instance of <see cref="Deployment"/>.</returns>
        public static Deployment GetDeployment(ISubscriptionProperties subscription, HostedService hostedService, HttpWebResponse response)
        {
            using (var stream = response.GetResponseStream())
            {
                XmlNamespaceManager ns;
                XmlDocument doc = Response.GetXmlFromResponseStream(stream, out ns);

                // Stays null when the response holds no deployment node, so the caller sees no
                // deployment rather than an error.
                Deployment deployment = null;
                // Parse response
                XmlNode deploymentNode = doc.SelectSingleNode(XPathQueries.DeploymentQuery, ns);
                if (deploymentNode != null)
                {
                    deployment = ParseDeployment(deploymentNode, ns, subscription, hostedService);
                }

                return deployment;
            }
        }

        /// <summary>
        /// Lists the hosted service certificates.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>An instance of <see cref="IEnumerable{HostedServiceCertificate}"/>.</returns>
        public static IEnumerable<HostedServiceCertificate> ListCertificates(HttpWebResponse response)
        {
            // Certificates accumulate here, so an empty list, not null, is returned when no
            // certificate nodes match.
            List<HostedServiceCertificate> hostedServices = new List<HostedServiceCertificate>();
            using (var stream = response.GetResponseStream())
            {
                XmlNamespaceManager ns;
                XmlDocument doc = Response.GetXmlFromResponseStream(stream, out ns);

                var certificateNodes = doc.SelectNodes(XPathQueries.HostedServiceCertificateQuery, ns);
                foreach (XmlNode certificateNode in certificateNodes)
                {
                    string url = XPathQueries.GetNodeStringValue(certificateNode, "ns:CertificateUrl", ns);
                    string data = XPathQueries.GetNodeStringValue(certificateNode, "ns:Data", ns);
                    string algorithm = XPathQueries.GetNodeStringValue(certificateNode, "ns:ThumbprintAlgorithm", ns);
                    string thumbprint = XPathQueries.GetNodeStringValue(certificateNode, "ns:Thumbprint", ns);

                    // A certificate needs both its URL and its data, and entries missing either
                    // are skipped without error; thumbprint and algorithm are copied as read.
                    if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(data))
                    {
                        // The data element holds the certificate bytes as Base64, and invalid
                        // Base64 makes Convert.FromBase64String throw, which ends the whole
                        // listing.
                        HostedServiceCertificate certificate = new HostedServiceCertificate(url, Convert.FromBase64String(data))
                        {
                            Thumbprint = thumbprint,
                            ThumbprintAlgorithm = algorithm
                        };

                        hostedServices.Add(certificate);
                    }
                }

                return hostedServices;
            }
        }

        /// <summary>
        /// Lists the specified subscription.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="response">The response.</param>
        /// <returns>An instance of <see cref="IEnumerable{HostedService}"/>.</returns>
        public static IEnumerable<HostedService> List(ISubscriptionProperties subscription, HttpWebResponse response)
        {
            // An empty list, not null, is returned when no hosted service nodes match.
            List<HostedService> hostedServices = new List<HostedService>();
            using (var stream = response.GetResponseStream())
            {
                XmlNamespaceManager ns;
                XmlDocument doc = Response.GetXmlFromResponseStream(stream, out ns);

                var hostedServiceNodes = doc.SelectNodes(XPathQueries.HostedServiceQuery, ns);
                foreach (XmlNode hostedServiceNode in hostedServiceNodes)
                {
                    string name = XPathQueries.GetNodeStringValue(hostedServiceNode, "ns:ServiceName", ns);
                    string url = XPathQueries.GetNodeStringValue(hostedServiceNode, "ns:Url", ns);

                    // Only the service name is required; Url is copied as read.
                    if (!string.IsNullOrEmpty(name))
                    {
                        HostedService hostedService = new HostedService(subscription, name)
                        {
                            Url = url
                        };

                        hostedServices.Add(hostedService);
                    }
                }

                return hostedServices;
            }
        }
    }
}
