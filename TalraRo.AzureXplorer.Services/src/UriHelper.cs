#region Using Directives

using System;
using System.Text;
using System.Configuration;
using System.Globalization;

using TalraRo.AzureXplorer.Common;

#endregion

namespace TalraRo.AzureXplorer.Services
{

    /// <summary>
    /// Provides static methods to create instances of <see cref="Uri"/> class
    /// for use in working with the REST services API.
    /// </summary>
    public static class UriHelper
    {
        /// <summary>
        /// The enum values are the local development storage ports, one per service, and are used
        /// as the port directly.
        /// </summary>
        private enum DevStorageServiceType
        {
            Blob = 10000,
            Queue = 10001,
            Table = 10002
        }

        /// <summary>
        /// The setting DevelopmentTableStoragePort moves the development table endpoint; it is read
        /// once, as the program starts using development storage.
        /// </summary>
        private static readonly string DevelopmentTableStoragePort = ConfigurationManager.AppSettings["DevelopmentTableStoragePort"];

        /// <summary>
        /// The setting SqlAzureManagementUrl moves the SQL Azure management host (scheme, host and
        /// port, no trailing slash); without it the real address is used.
        /// </summary>
        private static readonly string SqlAzureManagementUrl = ConfigurationManager.AppSettings["SqlAzureManagementUrl"] ?? "https://management.database.windows.net:8443";

        /// <summary>
        /// The setting ManagementServiceUrl moves the service management host
        /// (https://management.core.windows.net); read once, like DevelopmentTableStoragePort.
        /// </summary>
        private static readonly string ManagementServiceUrl = ConfigurationManager.AppSettings["ManagementServiceUrl"];

        /// <summary>
        /// The settings BlobServiceUrl and TableServiceUrl move the blob and table hosts of accounts
        /// outside development storage; such an account is then addressed path-style
        /// (address/account/...), as the local storage services serve it. Read once.
        /// </summary>
        private static readonly string BlobServiceUrl = ConfigurationManager.AppSettings["BlobServiceUrl"];
        private static readonly string TableServiceUrl = ConfigurationManager.AppSettings["TableServiceUrl"];

        /// <summary>The setting QueueServiceUrl moves the queue host the same way.</summary>
        private static readonly string QueueServiceUrl = ConfigurationManager.AppSettings["QueueServiceUrl"];

        private static int GetDevStoragePort(DevStorageServiceType serviceType)
        {
            return serviceType == DevStorageServiceType.Table && DevelopmentTableStoragePort != null
                ? int.Parse(DevelopmentTableStoragePort, CultureInfo.InvariantCulture) : (int)serviceType;
        }

        private static Uri GetDevStorageUri(IStorageAccount acc, DevStorageServiceType serviceType)
        {
            string baseAddress = acc.DomainName;
            if (baseAddress.StartsWith("https://"))
            {
                baseAddress = baseAddress.Substring("https://".Length);
            }
            if (baseAddress.StartsWith("http://"))
            {
                baseAddress = baseAddress.Substring("http://".Length);
            }
            int index = baseAddress.IndexOf(':');
            // An index above 0 means a colon after the host, so the port is cut off; the service's
            // fixed port is then added back.
            if (index > 0)
            {
                baseAddress = baseAddress.Substring(0, index);
            }
            // Development storage is always reached over plain http, whatever the UseHttps setting
            // is.
            return new Uri("http://" + baseAddress + ":" + GetDevStoragePort(serviceType).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Creates a <see cref="Uri"/> instance to point to the table service.
        /// </summary>
        /// <param name="acc">The account to use</param>
        /// <returns>A <see cref="Uri"/> instance</returns>
        public static Uri ConstructTableUri(IStorageAccount acc)
        {
            return ConstructTableUri(acc, null);
        }

        public static Uri ConstructTableUri(IStorageAccount acc, string tableName)
        {
            if (acc == null) throw new ArgumentNullException("acc");
            if (acc.IsDevStorage)
            {
                return ConstructPathStyleResourceUri(GetDevStorageUri(acc, DevStorageServiceType.Table), acc.AccountName, tableName, null);
            }
            if (TableServiceUrl != null)
            {
                return ConstructPathStyleResourceUri(new Uri(TableServiceUrl), acc.AccountName, tableName, null);
            }

            var baseUri = new Uri(acc.UseHttps ? "https://table.core.windows.net" : "http://table.core.windows.net");
            // A null domain name means table addresses always use the default host, with the
            // account name placed in the host name.
            return ConstructHostStyleResourceUri(baseUri, null, acc.AccountName, tableName, null);
        }

        /// <summary>
        /// Creates a <see cref="Uri"/> instance to point to the queue service.
        /// </summary>
        /// <param name="acc">The account to use</param>
        /// <returns>A <see cref="Uri"/> instance</returns>
        public static Uri ConstructQueueUri(IStorageAccount acc)
        {
            return ConstructQueueUri(acc, null);
        }

        public static Uri ConstructQueueUri(IStorageAccount acc, string queue)
        {
            if (acc == null) throw new ArgumentNullException("acc");
            if (acc.IsDevStorage)
            {
                return ConstructPathStyleResourceUri(GetDevStorageUri(acc, DevStorageServiceType.Queue), acc.AccountName, queue, null);
            }
            if (QueueServiceUrl != null)
            {
                return ConstructPathStyleResourceUri(new Uri(QueueServiceUrl), acc.AccountName, queue, null);
            }

            var baseUri = new Uri(acc.UseHttps ? "https://queue.core.windows.net" : "http://queue.core.windows.net");
            return ConstructHostStyleResourceUri(baseUri, null, acc.AccountName, queue, null);
        }

        /// <summary>
        /// Creates a <see cref="Uri"/> instance to point to the blob service.
        /// </summary>
        /// <param name="acc">The account to use</param>
        /// <returns>A <see cref="Uri"/> instance</returns>
        public static Uri ConstructBlobUri(IStorageAccount acc)
        {
            return ConstructBlobUri(acc, null);
        }

        public static Uri ConstructBlobUri(IStorageAccount acc, string container)
        {
            return ConstructBlobUri(acc, container, null);
        }

        public static Uri ConstructBlobUri(IStorageAccount acc, string container, string blob)
        {
            if (acc == null) throw new ArgumentNullException("acc");
            if (acc.IsDevStorage)
            {
                // Dev storage uses a path-style address: host:port/account/container/blob.
                return ConstructPathStyleResourceUri(GetDevStorageUri(acc, DevStorageServiceType.Blob), acc.AccountName, container, blob);
            }
            if (BlobServiceUrl != null)
            {
                return ConstructPathStyleResourceUri(new Uri(BlobServiceUrl), acc.AccountName, container, blob);
            }

            var baseUri = new Uri(acc.UseHttps ? "https://blob.core.windows.net" : "http://blob.core.windows.net");
            // Only blob addresses honour a custom DomainName from the account.
            return ConstructHostStyleResourceUri(baseUri, acc.DomainName, acc.AccountName, container, blob);
        }

        private static Uri ConstructUriFromUriAndString(Uri baseUri, string path)
        {
            // Relative resolution: a path starting with "/" would replace the base path, and a
            // base without a trailing slash loses its last segment. A '#' or '?' in a name is
            // escaped, else it would start a fragment or query.
            return new Uri(baseUri, path.Replace("#", "%23").Replace("?", "%3F"));
        }

        private static Uri ConstructPathStyleResourceUri(Uri baseUri, string accountName, string containerName, string resourceName)
        {
            if (baseUri == null)
            {
                throw new ArgumentNullException("baseUri");
            }

            if (string.IsNullOrEmpty(accountName))
            {
                throw new ArgumentNullException("accountName");
            }

            var sb = new StringBuilder(accountName);
            if (!string.IsNullOrEmpty(containerName))
            {
                sb.Append("/");
                sb.Append(containerName);
                // A resource name without a container is ignored.
                if (!string.IsNullOrEmpty(resourceName))
                {
                    sb.Append("/");
                    sb.Append(resourceName);
                }
            }

            return ConstructUriFromUriAndString(baseUri, sb.ToString());
        }

        /// <summary>
        /// Creates an host style resource URI.
        /// </summary>
        /// <param name="baseUri">The endpoint.</param>
        /// <param name="domainName">The domain name.</param>
        /// <param name="accountName">The account name.</param>
        /// <param name="containerName">The container name, or <c>null</c> if not applicable.</param>
        /// <param name="resourceName">The blob or queue name, or <c>null</c> if not applicable.</param>
        /// <returns>A <see cref="Uri" /> object of the URI created.</returns>
        private static Uri ConstructHostStyleResourceUri(
            Uri baseUri,
            string domainName,
            string accountName,
            string containerName,
            string resourceName)
        {
            if (baseUri == null)
            {
                throw new ArgumentNullException("baseUri");
            }

            if (string.IsNullOrEmpty(accountName))
            {
                // Without an account name the bare service endpoint is returned.
                return baseUri;
            }

            // A domain that already starts with a scheme is used as it is, and because it is
            // non-empty it is also not prefixed with the account name below.
            if (!string.IsNullOrEmpty(domainName))
            {
                if (!domainName.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                    !domainName.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    domainName = baseUri.Scheme + "://" + domainName.TrimStart(':', '/', '\\');
                }
                try
                {
                    baseUri = new Uri(domainName);
                }
                catch (UriFormatException)
                {
                    // All good just use the default domain
                }
            }

            Uri domainBaseUri = string.IsNullOrEmpty(domainName) ? ConstructHostStyleAccountUri(baseUri, accountName) : baseUri;

            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(containerName))
            {
                sb.Append(containerName);
                if (!string.IsNullOrEmpty(resourceName))
                {
                    sb.Append("/");
                    sb.Append(resourceName);
                }
            }

            return ConstructUriFromUriAndString(domainBaseUri, sb.ToString());
        }
        
        /// <summary>
        /// Creates a Uri representing the Host-Style account information.
        /// </summary>
        /// <param name="baseUri">The service endpoint.</param>
        /// <param name="accountName">The account Name.</param>
        /// <returns>A Uri instance of the URI created.</returns>
        private static Uri ConstructHostStyleAccountUri(Uri baseUri, string accountName)
        {
            var acc = baseUri;

            var domainBaseAddress = string.Format(
                CultureInfo.InvariantCulture,
                "{0}{1}{2}.{3}:{4}/",
                acc.Scheme,
                Uri.SchemeDelimiter,
                accountName,
                acc.Host,
                acc.Port);

            // The trailing slash makes container paths resolve beneath the host and not replace a
            // segment.
            return new Uri(domainBaseAddress);
        }

        /// <summary>
        /// Gets a management URI for the provided path parts
        /// </summary>
        /// <param name="requestType">A <see cref="ManagementRequestType"/> describing the path type of the management request.</param>
        /// <param name="uriParts">Path parts for the request</param>
        /// <returns>A URI for the request</returns>
        public static Uri ConstructManagementUri(ManagementRequestType requestType, params string[] uriParts)
        {
            // WARNING!!! The trailing slash is significant for PUT deployment slot.!!!!
            string uriFormat;
            switch (requestType)
            {
                case ManagementRequestType.AffinityGroups: uriFormat = "https://management.core.windows.net/{0}/affinitygroups"; break;
                case ManagementRequestType.AffinityGroup: uriFormat = "https://management.core.windows.net/{0}/affinitygroups/{1}"; break;
                case ManagementRequestType.Certificates: uriFormat = "https://management.core.windows.net/{0}/services/hostedservices/{1}/certificates"; break;
                // The certificate format takes four parts, with the last two joined by a hyphen.
                case ManagementRequestType.Certificate: uriFormat = "https://management.core.windows.net/{0}/services/hostedservices/{1}/certificates/{2}-{3}"; break;
                case ManagementRequestType.Deployment: uriFormat = "https://management.core.windows.net/{0}/services/hostedservices/{1}/deployments/{2}"; break;
                case ManagementRequestType.DeploymentSlot: uriFormat = "https://management.core.windows.net/{0}/services/hostedservices/{1}/deploymentslots/{2}"; break;
                case ManagementRequestType.DeploymentSlotUpdate: uriFormat = "https://management.core.windows.net/{0}/services/hostedservices/{1}/deploymentslots/{2}/";  break;
                case ManagementRequestType.HostedServices: uriFormat = "https://management.core.windows.net/{0}/services/hostedservices"; break;
                case ManagementRequestType.HostedService: uriFormat = "https://management.core.windows.net/{0}/services/hostedservices/{1}"; break;
                case ManagementRequestType.Operation: uriFormat = "https://management.core.windows.net/{0}/operations/{1}"; break;
                case ManagementRequestType.StorageAccounts: uriFormat = "https://management.core.windows.net/{0}/services/storageservices"; break;
                case ManagementRequestType.StorageAccount: uriFormat = "https://management.core.windows.net/{0}/services/storageservices/{1}"; break;
                case ManagementRequestType.StorageAccountKeys: uriFormat = "https://management.core.windows.net/{0}/services/storageservices/{1}/keys"; break;
                case ManagementRequestType.Locations: uriFormat = "https://management.core.windows.net/{0}/locations"; break;
                case ManagementRequestType.RebootRoleInstance: uriFormat = "https://management.core.windows.net/{0}/services/hostedservices/{1}/deploymentslots/{2}/roleinstances/{3}"; break;
                case ManagementRequestType.ReimageRoleInstance: uriFormat = "https://management.core.windows.net/{0}/services/hostedservices/{1}/deploymentslots/{2}/roleinstances/{3}"; break;
                case ManagementRequestType.SqlServers: uriFormat = SqlAzureManagementUrl + "/{0}/servers"; break;
                case ManagementRequestType.SqlServer: uriFormat = SqlAzureManagementUrl + "/{0}/servers/{1}"; break;
                case ManagementRequestType.SqlFirewallRules: uriFormat = SqlAzureManagementUrl + "/{0}/servers/{1}/firewallrules"; break;
                case ManagementRequestType.SqlFirewallRule: uriFormat = SqlAzureManagementUrl + "/{0}/servers/{1}/firewallrules/{2}"; break;
                case ManagementRequestType.TrafficProfiles: uriFormat = "https://management.core.windows.net/{0}/services/WATM/profiles"; break;
                case ManagementRequestType.TrafficProfile: uriFormat = "https://management.core.windows.net/{0}/services/WATM/profiles/{1}"; break;
                case ManagementRequestType.TrafficProfileDefinitions: uriFormat = "https://management.core.windows.net/{0}/services/WATM/profiles/{1}/definitions"; break;
                // Unknown request types get the bare management host.
                default: uriFormat = "https://management.core.windows.net"; break;
            }
            if (ManagementServiceUrl != null)
            {
                uriFormat = uriFormat.Replace("https://management.core.windows.net", ManagementServiceUrl.TrimEnd('/'));
            }

            // String.Format throws FormatException if fewer uriParts are given than the format has
            // placeholders; extra parts are ignored.
            return new Uri(String.Format(uriFormat, uriParts)); 
        }
    }
}
