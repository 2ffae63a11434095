/*
 * Builds unsent management requests for SQL Azure servers and their firewall rules. Each method
 * forms the URI with UriHelper.ConstructManagementUri from the subscription id and names, and
 * creates the request through Request with version "1.0". It then attaches the subscription's
 * client certificate with AddRequestCertificate and passes the request through PreprocessRequest
 * before returning it. Methods with a body also return it as an XML stream in the SQL Azure
 * namespace, which the caller must send with the request.
 */
using System.IO;
using System.Net;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services
{
    internal class SqlAzureRequest : ManagementRequestBase
    {
        /// <summary>
        /// Removes the x-ms-date header that Request.CreateWebRequest always adds, so these
        /// requests go out without it. Every public method here returns through this step.
        /// </summary>
        private static HttpWebRequest PreprocessRequest(HttpWebRequest request)
        {
            request.Headers.Remove("x-ms-date");
            return request;
        }

        public static HttpWebRequest SqlAzureDeleteServer(ISubscriptionProperties subscription, string serverName)
        {
            var request =
                Request.Delete(
                    UriHelper.ConstructManagementUri(ManagementRequestType.SqlServer, 
                        subscription.SubscriptionId, serverName), null, "1.0");

            // A certificate that cannot be found or loaded throws here, before any request is
            // returned.
            AddRequestCertificate(request, subscription.Certificate);

            return PreprocessRequest(request);
        }

        public static HttpWebRequest SqlAzureResetAdministratorPassword(ISubscriptionProperties subscription, string serverName, string newPassword, out Stream stream)
        {
            var builder = new UriQueryBuilder();
            // The operation is named in the op query parameter of a POST to the server URI.
            builder.Add("op", "ResetPassword");

            var request =
                Request.Post(
                    UriHelper.ConstructManagementUri(ManagementRequestType.SqlServer,
                        subscription.SubscriptionId, serverName), builder, "1.0");

            AddRequestCertificate(request, subscription.Certificate);

            // The body is a single AdministratorLoginPassword element in the SQL Azure namespace,
            // holding the new password as plain element text.
            stream = Request.GetRequestXml(request, writer =>
            {
                const string sqlAzureNamespace = "http://schemas.microsoft.com/sqlazure/2010/12/";

                writer.WriteElementString("AdministratorLoginPassword", sqlAzureNamespace, newPassword);
            });

            return PreprocessRequest(request);
        }

        public static HttpWebRequest SqlAzureListServers(ISubscriptionProperties subscription)
        {
            var request =
                Request.Get(UriHelper.ConstructManagementUri(ManagementRequestType.SqlServers,
                    subscription.SubscriptionId), null, "1.0");

            AddRequestCertificate(request, subscription.Certificate);

            return PreprocessRequest(request);
        }

        public static HttpWebRequest SqlAzureCreateServer(ISubscriptionProperties subscription, string administratorLogin, string administratorPassword, string location, 
            out Stream stream)
        {
            const string sqlAzureNamespace = "http://schemas.microsoft.com/sqlazure/2010/12/";

            // Creating a server posts to the servers collection URI, not to a named server, and
            // sends no query.
            var request =
                Request.Post(UriHelper.ConstructManagementUri(ManagementRequestType.SqlServers, subscription.SubscriptionId), null, "1.0");

            AddRequestCertificate(request, subscription.Certificate);

            // Login, password and location are written as children of one Server element, each in
            // the SQL Azure namespace.
            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("Server", sqlAzureNamespace);

                writer.WriteElementString("AdministratorLogin", sqlAzureNamespace, administratorLogin);
                writer.WriteElementString("AdministratorLoginPassword", sqlAzureNamespace, administratorPassword);
                writer.WriteElementString("Location", sqlAzureNamespace, location);

                writer.WriteEndElement();
            });

            return PreprocessRequest(request);
        }

        public static HttpWebRequest SqlAzureDeleteFirewallRule(ISubscriptionProperties subscription, string serverName, string ruleName)
        {
            var request =
                Request.Delete(
                    UriHelper.ConstructManagementUri(ManagementRequestType.SqlFirewallRule, 
                        subscription.SubscriptionId, serverName, ruleName), null, "1.0");

            AddRequestCertificate(request, subscription.Certificate);

            return PreprocessRequest(request);
        }

        public static HttpWebRequest SqlAzureCreateFirewallRuleAutoDetect(ISubscriptionProperties subscription, string serverName, string ruleName)
        {
            var builder = new UriQueryBuilder();
            // The auto-detect rule is created by a POST with op=AutoDetectClientIP and no body, so
            // no address range is sent.
            builder.Add("op", "AutoDetectClientIP");

            var request =
                Request.Post(
                    UriHelper.ConstructManagementUri(ManagementRequestType.SqlFirewallRule,
                        subscription.SubscriptionId, serverName, ruleName), builder, "1.0");

            AddRequestCertificate(request, subscription.Certificate);

            return PreprocessRequest(request);
        }

        public static HttpWebRequest SqlAzureCreateFirewallRule(ISubscriptionProperties subscription, string serverName, string ruleName, 
            IPAddress startIpAddress, IPAddress endIpAddress, out Stream stream)
        {
            const string sqlAzureNamespace = "http://schemas.microsoft.com/sqlazure/2010/12/";

            // An explicit rule is a PUT to the rule's own URI, unlike the POST used for
            // auto-detect.
            var request =
                Request.Put(
                    UriHelper.ConstructManagementUri(ManagementRequestType.SqlFirewallRule,
                        subscription.SubscriptionId, serverName, ruleName), null, "1.0");

            AddRequestCertificate(request, subscription.Certificate);

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("FirewallRule", sqlAzureNamespace);

                // IPAddress.ToString gives dotted form for IPv4, such as 10.0.0.1. A null address
                // throws here while GetRequestXml runs the callback.
                writer.WriteElementString("StartIpAddress", sqlAzureNamespace, startIpAddress.ToString());
                writer.WriteElementString("EndIpAddress", sqlAzureNamespace, endIpAddress.ToString());

                writer.WriteEndElement();
            });

            return PreprocessRequest(request);
        }

        public static HttpWebRequest SqlAzureListFirewallRules(ISubscriptionProperties subscription, string serverName)
        {
            var request =
                Request.Get(
                    UriHelper.ConstructManagementUri(ManagementRequestType.SqlFirewallRules, 
                        subscription.SubscriptionId, serverName), null, "1.0");

            AddRequestCertificate(request, subscription.Certificate);

            return PreprocessRequest(request);
        }
    }
}
