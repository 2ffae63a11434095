/*
 * Builds request URIs for a storage account, optionally down to a container and a blob. Path style
 * puts the account name in the path, and host style puts it in the host name.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    internal static class UriHelper
    {
        public static Uri CreateRequestUri(IStorageAccount account)
        {
            return CreateRequestUri(account, (string)null);
        }
        public static Uri CreateRequestUri(IStorageAccount account, string container)
        {
            return CreateRequestUri(account, container, null);
        }
        
        public static Uri CreateRequestUri(IStorageAccount account, string container, string blob)
        {
            if (account == null)
                throw new ArgumentNullException("account");

            var info = account.AccountInfo;
            return CreateRequestUri(info.BaseUri, info.DomainName, info.AccountName, container, blob);
        }

        
        private static Uri CreateRequestUri(Uri baseUri, string domainName, string accountName, string containerName, string blobName)
        {

            var isPathStyle = 
                String.Compare(domainName, Environment.MachineName, true) == 0 || 
                (String.IsNullOrEmpty(domainName) && (baseUri.IsLoopback || String.Compare(baseUri.Host, Environment.MachineName, true) == 0));
                

            return isPathStyle ?
                    ConstructPathStyleResourceUri(baseUri, accountName, containerName, blobName) :
                    ConstructHostStyleResourceUri(baseUri, domainName, accountName, containerName, blobName);
        }

        private static Uri ConstructUriFromUriAndString(Uri baseUri, string path)
        {
            // EscapeUriString leaves # and ? as they are, so they are encoded here; otherwise a
            // blob named a?b would be read as a query.
            return new Uri(baseUri, Uri.EscapeUriString(path).Replace("#", "%23").Replace("?", "%3F"));
        }

        private static Uri ConstructHostStyleResourceUri(Uri baseUri, string domainName, string accountName, string containerName, string blobName)
        {
            if (baseUri == null)
                throw new ArgumentNullException("baseUri");

            // With no account name, the base URI is returned unchanged and the container and blob
            // are ignored.
            if (String.IsNullOrEmpty(accountName))
                return baseUri;

            // Only an empty domain name moves the account into the host; when a domain name is
            // set, the base URI is used as it stands.
            var uriHost = String.IsNullOrEmpty(domainName) ? ConstructHostStyleAccountUri(baseUri, accountName) : baseUri;

            var sb = new StringBuilder();

            if (!string.IsNullOrEmpty(containerName))
            {
                sb.Append(containerName);

                if (!string.IsNullOrEmpty(blobName))
                {
                    sb.Append("/");
                    sb.Append(blobName);
                }
            }

            return ConstructUriFromUriAndString(uriHost, sb.ToString());
        }

        private static Uri ConstructHostStyleAccountUri(Uri hostSuffix, string accountName)
        {
            var baseUri = hostSuffix;

            string format = string.Format(
                CultureInfo.InvariantCulture,
                "{0}{1}{2}.{3}/",
                baseUri.Scheme,
                Uri.SchemeDelimiter,
                accountName,
                baseUri.Host);

            return new Uri(format);
        }

        private static Uri ConstructPathStyleResourceUri(Uri baseUri, string accountName, string containerName, string blobName)
        {
            var sb = new StringBuilder();

            // A container is added only after an account name and a blob only after a container,
            // so account a with an empty container and blob b yields just a.
            if (!String.IsNullOrEmpty(accountName))
            {
                sb.Append(accountName);
                if (!String.IsNullOrEmpty(containerName))
                {
                    sb.Append("/");
                    sb.Append(containerName);

                    if (!String.IsNullOrEmpty(blobName))
                    {
                        sb.Append("/");
                        sb.Append(blobName);
                    }
                }
            }

            return ConstructUriFromUriAndString(baseUri, sb.ToString());
        }

    }
}
