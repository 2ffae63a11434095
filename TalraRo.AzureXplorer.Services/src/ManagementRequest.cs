/*
 * Builds HttpWebRequest objects for the management service but never sends them; every public
 * method returns the request to its caller. Each method picks a ManagementRequestType and passes
 * URI parts in order, starting with the subscription id and then resource names, to one of four
 * private factories. The factories build the URI with UriHelper.ConstructManagementUri, create the
 * request through Request with a fixed third argument, and attach the subscription certificate.
 * Methods that need a body write it as XML through a callback given to Request.GetRequestXml, and
 * return the resulting stream to the caller through an out parameter alongside the request.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.Services
{
    internal class ManagementRequest : ManagementRequestBase
    {
        /// <summary>
        /// The four factories differ only in which Request method they call. Each turns the request
        /// type and the ordered uriParts into a URI, adds any query pairs from builder (null means
        /// none), and attaches the certificate.
        /// </summary>
        private static HttpWebRequest CreateGetRequest(ManagementRequestType requestType, UriQueryBuilder builder, SubscriptionCertificate certificate, params string[] uriParts)
        {
            // All four factories pass the same fixed string as the third argument to Request, so
            // keep them identical when changing it.
            var request = Request.Get(UriHelper.ConstructManagementUri(requestType, uriParts), builder, "2011-10-01");

            // Every request built in this class goes through one of these factories, so each one
            // carries the subscription's certificate.
            AddRequestCertificate(request, certificate);

            return request;
        }

        private static HttpWebRequest CreatePutRequest(ManagementRequestType requestType, UriQueryBuilder builder, SubscriptionCertificate certificate, params string[] uriParts)
        {
            var request = Request.Put(UriHelper.ConstructManagementUri(requestType, uriParts), builder, "2011-10-01");

            AddRequestCertificate(request, certificate);

            return request;
        }

        private static HttpWebRequest CreatePostRequest(ManagementRequestType requestType, UriQueryBuilder builder, SubscriptionCertificate certificate, params string[] uriParts)
        {
            var request = Request.Post(UriHelper.ConstructManagementUri(requestType, uriParts), builder, "2011-10-01");

            AddRequestCertificate(request, certificate);

            return request;
        }

        private static HttpWebRequest CreateDeleteRequest(ManagementRequestType requestType, UriQueryBuilder builder, SubscriptionCertificate certificate, params string[] uriParts)
        {
            var request = Request.Delete(UriHelper.ConstructManagementUri(requestType, uriParts), builder, "2011-10-01");

            AddRequestCertificate(request, certificate);

            return request;
        }

        /// <summary>
        /// The list methods pass only the subscription id as a URI part, so they address a
        /// collection under the subscription rather than one named item.
        /// </summary>
        public static HttpWebRequest ListLocations(ISubscriptionProperties subscription)
        {
            return CreateGetRequest(ManagementRequestType.Locations, null, subscription.Certificate,
                subscription.SubscriptionId);
        }

        public static HttpWebRequest ListTrafficProfiles(ISubscriptionProperties subscription)
        {
            return CreateGetRequest(ManagementRequestType.TrafficProfiles, null, subscription.Certificate,
                subscription.SubscriptionId);
        }

        /// <summary>
        /// The profile name is a URI part here, whereas CreateTrafficProfile sends the name in the
        /// body and posts to the collection.
        /// </summary>
        public static HttpWebRequest DeleteTrafficProfile(ISubscriptionProperties subscription, string name)
        {
            return CreateDeleteRequest(ManagementRequestType.TrafficProfile, null, subscription.Certificate,
                subscription.SubscriptionId, name);
        }

        public static HttpWebRequest ListTrafficProfileDefinitions(ISubscriptionProperties subscription, string name)
        {
            return CreateGetRequest(ManagementRequestType.TrafficProfileDefinitions, null, subscription.Certificate,
                subscription.SubscriptionId, name);
        }

        /// <summary>
        /// Posts a definition to a named profile. The body nests DnsOptions, Monitors and Policy,
        /// with Endpoints inside Policy, under a Definition root. The start and end calls in the
        /// callback must stay balanced, or the document comes out malformed.
        /// </summary>
        public static HttpWebRequest CreateTrafficProfileDefinition(ISubscriptionProperties subscription, string name, TrafficDefinition definition, out Stream stream)
        {
            var request = CreatePostRequest(ManagementRequestType.TrafficProfileDefinitions, null, subscription.Certificate,
                subscription.SubscriptionId, name);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("Definition", "http://schemas.microsoft.com/windowsazure");
                writer.WriteStartElement("DnsOptions", "http://schemas.microsoft.com/windowsazure");
                // DnsTimeToLiveInSeconds is written with ToString(), so the element holds its
                // plain text form.
                writer.WriteElementString("TimeToLiveInSeconds", definition.DnsTimeToLiveInSeconds.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("Monitors", "http://schemas.microsoft.com/windowsazure");
                // Monitors and Endpoints are always written as wrapper elements, and they stay
                // empty when the collections have no items. A null collection would throw in the
                // foreach.
                foreach (var monitor in definition.Monitors)
                {
                    writer.WriteStartElement("Monitor", "http://schemas.microsoft.com/windowsazure");
                    // Interval, timeout, tolerated failures and expected status code are fixed
                    // literals. Only protocol, port, verb and relative path come from each
                    // monitor.
                    writer.WriteElementString("IntervalInSeconds", "30");
                    writer.WriteElementString("TimeoutInSeconds", "10");
                    writer.WriteElementString("ToleratedNumberOfFailures", "3");
                    // The protocol enum name is upper-cased with the invariant culture; a member
                    // named Http would be written as HTTP.
                    writer.WriteElementString("Protocol", monitor.Protocol.ToString().ToUpperInvariant());
                    writer.WriteElementString("Port", monitor.Port.ToString());
                    writer.WriteStartElement("HttpOptions");
                    writer.WriteElementString("Verb", monitor.HttpVerb);
                    writer.WriteElementString("RelativePath", monitor.HttpRelativePath);
                    writer.WriteElementString("ExpectedStatusCode", "200");
                    // Two end calls close HttpOptions and then Monitor, in that order.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("Policy", "http://schemas.microsoft.com/windowsazure");
                // The policy enum name is written exactly as ToString() gives it, with no case
                // change, unlike the protocol.
                writer.WriteElementString("LoadBalancingMethod", definition.Policy.ToString());
                writer.WriteStartElement("Endpoints", "http://schemas.microsoft.com/windowsazure");
                foreach (var trafficEndpoint in definition.Endpoints)
                {
                    writer.WriteStartElement("Endpoint", "http://schemas.microsoft.com/windowsazure");
                    writer.WriteElementString("DomainName", trafficEndpoint.DomainName);
                    // The IsEnabled flag becomes the word Enabled or Disabled, not true or false.
                    writer.WriteElementString("Status", trafficEndpoint.IsEnabled ? "Enabled" : "Disabled");
                    writer.WriteEndElement();
                }
                // These three end calls close Endpoints, Policy and Definition in that order.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            });

            return request;
        }

        /// <summary>
        /// Posts to the profile collection with only the subscription id in the URI; the new
        /// profile's name and domain name travel in the body.
        /// </summary>
        public static HttpWebRequest CreateTrafficProfile(ISubscriptionProperties subscription, string name, string domainName, out Stream stream)
        {
            var request = CreatePostRequest(ManagementRequestType.TrafficProfiles, null, subscription.Certificate,
                subscription.SubscriptionId);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("Profile", "http://schemas.microsoft.com/windowsazure");
                writer.WriteElementString("DomainName", domainName);
                writer.WriteElementString("Name", name);
                writer.WriteEndElement();
            });

            return request;
        }


        public static HttpWebRequest ListAffinityGroups(ISubscriptionProperties subscription)
        {
            return CreateGetRequest(ManagementRequestType.AffinityGroups, null, subscription.Certificate,
                subscription.SubscriptionId);
        }

        /// <summary>
        /// The affinity group name is the second URI part, after the subscription id.
        /// </summary>
        public static HttpWebRequest DeleteAffinityGroup(ISubscriptionProperties subscription, string affinityGroup)
        {
            return CreateDeleteRequest(ManagementRequestType.AffinityGroup, null, subscription.Certificate,
                subscription.SubscriptionId, affinityGroup);
        }

        /// <summary>
        /// Name, description and location are written as given. The label is sent UTF-8 encoded and
        /// then Base64-encoded, and a null label makes Encoding.UTF8.GetBytes throw.
        /// </summary>
        public static HttpWebRequest CreateAffinityGroup(ISubscriptionProperties subscription, string affinityGroup, string affinityGroupLabel, string description, string location, out Stream stream)
        {
            var request = CreatePostRequest(ManagementRequestType.AffinityGroups, null, subscription.Certificate,
                subscription.SubscriptionId);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("CreateAffinityGroup", "http://schemas.microsoft.com/windowsazure");
                writer.WriteElementString("Name", "http://schemas.microsoft.com/windowsazure", affinityGroup);
                // Example: the label "web" becomes the bytes 0x77 0x65 0x62, which encode to
                // "d2Vi".
                writer.WriteElementString("Label", "http://schemas.microsoft.com/windowsazure", Convert.ToBase64String(Encoding.UTF8.GetBytes(affinityGroupLabel)));

                writer.WriteElementString("Description", "http://schemas.microsoft.com/windowsazure", description);
                writer.WriteElementString("Location", "http://schemas.microsoft.com/windowsazure", location);
                writer.WriteEndElement();
            });

            return request;
        }

        public static HttpWebRequest GetAffinityGroupProperties(ISubscriptionProperties subscription, string affinityGroup)
        {
            return CreateGetRequest(ManagementRequestType.AffinityGroup, null, subscription.Certificate,
                subscription.SubscriptionId, affinityGroup);
        }

        public static HttpWebRequest GetStorageAccountProperties(ISubscriptionProperties subscription, string storageAccount)
        {
            return CreateGetRequest(ManagementRequestType.StorageAccount, null, subscription.Certificate,
                subscription.SubscriptionId, storageAccount);
        }

        /// <summary>
        /// The body names the account, description and Base64 label, then exactly one placement
        /// element. As in CreateAffinityGroup, a null accountLabel throws when encoded.
        /// </summary>
        public static HttpWebRequest CreateStorageAccount(ISubscriptionProperties subscription, string accountName,
            string accountDescription, string accountLabel, string accountLocation, string accountAffinityGroup, out Stream stream)
        {
            var request = CreatePostRequest(ManagementRequestType.StorageAccounts, null, subscription.Certificate,
                subscription.SubscriptionId);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("CreateStorageServiceInput", "http://schemas.microsoft.com/windowsazure");
                writer.WriteElementString("ServiceName", "http://schemas.microsoft.com/windowsazure", accountName);
                writer.WriteElementString("Description", "http://schemas.microsoft.com/windowsazure", accountDescription);
                writer.WriteElementString("Label", "http://schemas.microsoft.com/windowsazure", Convert.ToBase64String(Encoding.UTF8.GetBytes(accountLabel)));

                // A non-empty location wins. Otherwise the AffinityGroup element is written in its
                // place, whatever accountAffinityGroup holds, so the two are never both sent.
                if (!string.IsNullOrEmpty(accountLocation))
                {
                    writer.WriteElementString("Location", "http://schemas.microsoft.com/windowsazure", accountLocation);
                }
                else
                {
                    writer.WriteElementString("AffinityGroup", "http://schemas.microsoft.com/windowsazure", accountAffinityGroup);
                }
                writer.WriteEndElement();
            });

            return request;
        }

        public static HttpWebRequest DeleteStorageAccount(ISubscriptionProperties subscription, string storageAccount)
        {
            return CreateDeleteRequest(ManagementRequestType.StorageAccount, null, subscription.Certificate,
                subscription.SubscriptionId, storageAccount);
        }

        /// <summary>
        /// Uses the same URI type and parts as RegenerateStorageAccountKey, but as a GET with no
        /// query and no body.
        /// </summary>
        public static HttpWebRequest GetStorageAccountKeys(ISubscriptionProperties subscription, string storageAccount)
        {
            return CreateGetRequest(ManagementRequestType.StorageAccountKeys, null, subscription.Certificate,
                subscription.SubscriptionId, storageAccount);
        }

        public static HttpWebRequest RegenerateStorageAccountKey(ISubscriptionProperties subscription, string storageAccount,
            bool primary, out Stream stream)
        {
            // The action=regenerate query pair is what sets this POST apart in the URI from the
            // plain keys request.
            var builder = new UriQueryBuilder();
            builder.Add("action", "regenerate");

            var request = CreatePostRequest(ManagementRequestType.StorageAccountKeys, builder, subscription.Certificate,
                subscription.SubscriptionId, storageAccount);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("RegenerateKeys", "http://schemas.microsoft.com/windowsazure");
                // Only one key is named per call: primary true writes Primary, false writes
                // Secondary.
                writer.WriteElementString("KeyType", "http://schemas.microsoft.com/windowsazure",
                    primary ? "Primary" : "Secondary");
                writer.WriteEndElement();
            });

            return request;
        }

        public static HttpWebRequest ListStorageAccounts(ISubscriptionProperties subscription)
        {
            return CreateGetRequest(ManagementRequestType.StorageAccounts, null, subscription.Certificate,
                subscription.SubscriptionId);
        }

        /// <summary>
        /// Certificates are listed per hosted service, so the service name follows the subscription
        /// id in the URI parts.
        /// </summary>
        public static HttpWebRequest ListCertificates(ISubscriptionProperties subscription, string hostedService)
        {
            return CreateGetRequest(ManagementRequestType.Certificates, null, subscription.Certificate,
                subscription.SubscriptionId, hostedService);
        }

        /// <summary>
        /// Uploads a certificate to a hosted service. The raw bytes are sent Base64-encoded, the
        /// format is always pfx, and password becomes the Password element's value.
        /// </summary>
        public static HttpWebRequest AddCertificate(ISubscriptionProperties subscription, string hostedService,
                                                    byte[] rawData, string password, out Stream stream)
        {
            var request = CreatePostRequest(ManagementRequestType.Certificates, null, subscription.Certificate,
                                            subscription.SubscriptionId, hostedService);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("CertificateFile", "http://schemas.microsoft.com/windowsazure");
                writer.WriteElementString("Data", "http://schemas.microsoft.com/windowsazure", Convert.ToBase64String(rawData));
                writer.WriteElementString("CertificateFormat", "http://schemas.microsoft.com/windowsazure", "pfx");
                writer.WriteElementString("Password", "http://schemas.microsoft.com/windowsazure", password);
                writer.WriteEndElement();
            });

            return request;
        }


        public static HttpWebRequest DeleteCertificate(ISubscriptionProperties subscription, string hostedService,
                                                       string thumbprintAlgorithm, string thumbprint)
        {
            // Four URI parts in this order: subscription id, hosted service, thumbprint algorithm,
            // thumbprint. Their order must match what ConstructManagementUri expects for the
            // Certificate type.
            return CreateDeleteRequest(ManagementRequestType.Certificate, null, subscription.Certificate,
                                       subscription.SubscriptionId, hostedService, thumbprintAlgorithm, thumbprint);
        }


        public static HttpWebRequest ListHostedServices(ISubscriptionProperties subscription)
        {
            return CreateGetRequest(ManagementRequestType.HostedServices, null, subscription.Certificate,
                subscription.SubscriptionId);
        }

        /// <summary>
        /// The deployment is addressed by hosted service and slot, not by deployment name.
        /// GetDeployment, DeleteDeployment, RollbackDeployment and CreateDeployment all use these
        /// same DeploymentSlot parts.
        /// </summary>
        public static HttpWebRequest GetDeployment(ISubscriptionProperties subscription, string hostedService, string deploymentSlot)
        {
            return CreateGetRequest(ManagementRequestType.DeploymentSlot, null, subscription.Certificate,
                subscription.SubscriptionId, hostedService, deploymentSlot);
        }

        public static HttpWebRequest DeleteHostedService(ISubscriptionProperties subscription, string hostedService)
        {
            return CreateDeleteRequest(ManagementRequestType.HostedService, null, subscription.Certificate,
                subscription.SubscriptionId, hostedService);
        }

        public static HttpWebRequest RollbackDeployment(ISubscriptionProperties subscription, string hostedService, string deploymentSlot)
        {
            var builder = new UriQueryBuilder();
            // Rollback has no body and no out stream; the comp=rollback query pair on the slot URI
            // is the only thing that sets this POST apart.
            builder.Add("comp", "rollback");

            return CreatePostRequest(ManagementRequestType.DeploymentSlot, builder, subscription.Certificate,
                subscription.SubscriptionId, hostedService, deploymentSlot);
        }

        public static HttpWebRequest DeleteDeployment(ISubscriptionProperties subscription, string hostedService, string deploymentSlot)
        {
            return CreateDeleteRequest(ManagementRequestType.DeploymentSlot, null, subscription.Certificate,
                subscription.SubscriptionId, hostedService, deploymentSlot);
        }

        /// <summary>
        /// The swap is posted to the hosted service URI, not to a slot. productionName goes into
        /// Production and stagingName into SourceDeployment.
        /// </summary>
        public static HttpWebRequest SwapDeployment(ISubscriptionProperties subscription, string hostedService, string productionName, string stagingName, out Stream stream)
        {
            var request = CreatePostRequest(ManagementRequestType.HostedService, null, subscription.Certificate,
                subscription.SubscriptionId, hostedService);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("Swap", "http://schemas.microsoft.com/windowsazure");
                writer.WriteElementString("Production", "http://schemas.microsoft.com/windowsazure", productionName);
                writer.WriteElementString("SourceDeployment", "http://schemas.microsoft.com/windowsazure", stagingName);
                writer.WriteEndElement();
            });

            return request;
        }

        /// <summary>
        /// Only ServiceName is always written. Url, Label and Description are left out when null or
        /// empty, so a null label is allowed here, unlike in the other create methods. Then exactly
        /// one of Location or AffinityGroup is written, with location taking priority.
        /// </summary>
        public static HttpWebRequest CreateHostedService(
            ISubscriptionProperties subscription,
            string serviceName, string serviceLabel, string serviceUrl,
            string serviceDescription, string serviceLocation, string serviceAffinityGroup, out Stream stream)
        {
            var request = CreatePostRequest(ManagementRequestType.HostedServices, null, subscription.Certificate,
                subscription.SubscriptionId);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("CreateHostedService", "http://schemas.microsoft.com/windowsazure");
                writer.WriteElementString("ServiceName", "http://schemas.microsoft.com/windowsazure", serviceName);
                if (!string.IsNullOrEmpty(serviceUrl))
                {
                    writer.WriteElementString("Url", "http://schemas.microsoft.com/windowsazure", serviceUrl);
                }

                if (!string.IsNullOrEmpty(serviceLabel))
                {
                    writer.WriteElementString("Label", "http://schemas.microsoft.com/windowsazure", Convert.ToBase64String(Encoding.UTF8.GetBytes(serviceLabel)));
                }

                if (!string.IsNullOrEmpty(serviceDescription))
                {
                    writer.WriteElementString("Description", "http://schemas.microsoft.com/windowsazure", serviceDescription);
                }
                // The placement rule matches CreateStorageAccount: an empty location falls back to
                // writing the affinity group element.
                if (!string.IsNullOrEmpty(serviceLocation))
                {
                    writer.WriteElementString("Location", "http://schemas.microsoft.com/windowsazure", serviceLocation);
                }
                else
                {
                    writer.WriteElementString("AffinityGroup", "http://schemas.microsoft.com/windowsazure", serviceAffinityGroup);
                }
                writer.WriteEndElement();
            });

            return request;
        }

        
        /// <summary>
        /// Posts to the slot URI. The label and configuration text are both UTF-8 encoded and
        /// Base64-encoded, so a null label or config throws during encoding. autoStart becomes the
        /// lower-case text true or false, and TreatWarningAsError is always false.
        /// </summary>
        public static HttpWebRequest CreateDeployment(ISubscriptionProperties subscription, string hostedService,
            string name, string label, string packageUrl, string config,
            string deploymentSlot, bool autoStart, out Stream stream)
        {
            var request = CreatePostRequest(ManagementRequestType.DeploymentSlot, null, subscription.Certificate,
                subscription.SubscriptionId, hostedService, deploymentSlot);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("CreateDeployment", "http://schemas.microsoft.com/windowsazure");
                writer.WriteElementString("Name", "http://schemas.microsoft.com/windowsazure", name);
                writer.WriteElementString("PackageUrl", "http://schemas.microsoft.com/windowsazure", packageUrl);
                writer.WriteElementString("Label", "http://schemas.microsoft.com/windowsazure", Convert.ToBase64String(Encoding.UTF8.GetBytes(label)));
                writer.WriteElementString("Configuration", "http://schemas.microsoft.com/windowsazure", Convert.ToBase64String(Encoding.UTF8.GetBytes(config)));
                writer.WriteElementString("StartDeployment", "http://schemas.microsoft.com/windowsazure", autoStart ? "true" : "false");
                writer.WriteElementString("TreatWarningAsError", "http://schemas.microsoft.com/windowsazure", "false");
                writer.WriteEndElement();
            });
            
            return request;
        }

        /// <summary>
        /// Uses the DeploymentSlotUpdate URI type with comp=upgrade. Mode is fixed to auto and
        /// Force to true, roleName is written as RoleToUpgrade as given, and package URL,
        /// configuration and label are handled as in CreateDeployment.
        /// </summary>
        public static HttpWebRequest UpgradeDeployment(ISubscriptionProperties subscription, string hostedService, string deploymentSlot,
            string label, string packageUrl, string config, string roleName, out Stream stream)
        {
            var builder = new UriQueryBuilder();
            builder.Add("comp", "upgrade");

            var request = CreatePostRequest(ManagementRequestType.DeploymentSlotUpdate, builder, subscription.Certificate,
                subscription.SubscriptionId, hostedService, deploymentSlot);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("UpgradeDeployment", "http://schemas.microsoft.com/windowsazure");
                writer.WriteElementString("Mode", "http://schemas.microsoft.com/windowsazure", "auto");
                writer.WriteElementString("PackageUrl", "http://schemas.microsoft.com/windowsazure", packageUrl);
                writer.WriteElementString("Configuration", "http://schemas.microsoft.com/windowsazure", Convert.ToBase64String(Encoding.UTF8.GetBytes(config)));
                writer.WriteElementString("Label", "http://schemas.microsoft.com/windowsazure", Convert.ToBase64String(Encoding.UTF8.GetBytes(label)));
                writer.WriteElementString("RoleToUpgrade", roleName);
                writer.WriteElementString("Force", "true");
                writer.WriteEndElement();
            });

            return request;
        }

        /// <summary>
        /// Shares the DeploymentSlotUpdate URI type and parts with UpgradeDeployment and
        /// UpdateDeploymentStatus; only the comp query value (config here) and the body tell the
        /// three apart.
        /// </summary>
        public static HttpWebRequest ConfigureDeployment(ISubscriptionProperties subscription, string hostedService, string deploymentSlot,
            string config, out Stream stream)
        {
            var builder = new UriQueryBuilder();
            builder.Add("comp", "config");

            var request = CreatePostRequest(ManagementRequestType.DeploymentSlotUpdate, builder, subscription.Certificate,
                subscription.SubscriptionId, hostedService, deploymentSlot);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("ChangeConfiguration", "http://schemas.microsoft.com/windowsazure");
                // Only the configuration is sent, Base64-encoded from UTF-8; Mode is fixed to auto
                // and TreatWarningAsError to false.
                writer.WriteElementString("Configuration", "http://schemas.microsoft.com/windowsazure", Convert.ToBase64String(Encoding.UTF8.GetBytes(config)));
                writer.WriteElementString("Mode", "http://schemas.microsoft.com/windowsazure", "auto");
                writer.WriteElementString("TreatWarningAsError", "http://schemas.microsoft.com/windowsazure", "false");
                writer.WriteEndElement();
            });
            return request;
        }

        public static HttpWebRequest GetOperationStatus(ISubscriptionProperties subscription, string msRequestId)
        {
            // The request id passed in is used as the last URI part, after the subscription id, to
            // address one operation.
            return CreateGetRequest(ManagementRequestType.Operation, null, subscription.Certificate,
                subscription.SubscriptionId, msRequestId);
        }

        /// <summary>
        /// Builds a bodiless POST with comp=reboot. The role instance is the fourth URI part, after
        /// subscription id, hosted service and slot.
        /// </summary>
        public static HttpWebRequest RebootRoleInstance(ISubscriptionProperties subscription, string hostedService, string deploymentSlot, string roleInstance)
        {
            var builder = new UriQueryBuilder();
            builder.Add("comp", "reboot");
            var request = CreatePostRequest(ManagementRequestType.RebootRoleInstance, builder, subscription.Certificate,
                subscription.SubscriptionId, hostedService, deploymentSlot, roleInstance);

            return request;
        }

        /// <summary>
        /// Same shape as RebootRoleInstance, but with its own request type and comp=reimage.
        /// </summary>
        public static HttpWebRequest ReimageRoleInstance(ISubscriptionProperties subscription, string hostedService, string deploymentSlot, string roleInstance)
        {
            var builder = new UriQueryBuilder();
            builder.Add("comp", "reimage");
            var request = CreatePostRequest(ManagementRequestType.ReimageRoleInstance, builder, subscription.Certificate,
                subscription.SubscriptionId, hostedService, deploymentSlot, roleInstance);

            return request;
        }

        /// <summary>
        /// The body holds a single Status element whose text is the DeploymentStatus enum member's
        /// name from ToString(), posted with comp=status.
        /// </summary>
        public static HttpWebRequest UpdateDeploymentStatus(ISubscriptionProperties subscription, string hostedService, string deploymentSlot,
            DeploymentStatus status, out Stream stream)
        {
            var builder = new UriQueryBuilder();
            builder.Add("comp", "status");

            var request = CreatePostRequest(ManagementRequestType.DeploymentSlotUpdate, builder, subscription.Certificate,
                subscription.SubscriptionId, hostedService, deploymentSlot);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("UpdateDeploymentStatus", "http://schemas.microsoft.com/windowsazure");
                writer.WriteElementString("Status", "http://schemas.microsoft.com/windowsazure", status.ToString());
                writer.WriteEndElement();
            });

            return request;
        }
    }
}
