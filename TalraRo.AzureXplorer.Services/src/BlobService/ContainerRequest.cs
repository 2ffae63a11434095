using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Builds container-level requests; the replies are parsed by ContainerResponse.
    /// </summary>
    internal static class ContainerRequest
    {
        /// <summary>
        /// restype=container addresses the container itself rather than a blob.
        /// </summary>
        private static UriQueryBuilder GetContainerUriQueryBuilder()
        {
            var builder = new UriQueryBuilder();
            builder.Add("restype", "container");
            return builder;
        }

        public static HttpWebRequest Create(Uri uri)
        {
            return Request.Put(uri, GetContainerUriQueryBuilder(), uri.GetBlobStorageRequestVersion());
        }

        public static HttpWebRequest Delete(Uri uri)
        {
            return Request.Delete(uri, GetContainerUriQueryBuilder(), uri.GetBlobStorageRequestVersion());
        }

        /// <summary>
        /// Lists the containers of the account; empty prefix or marker values and a missing or
        /// non-positive MaxResults are left out.
        /// </summary>
        public static HttpWebRequest List(Uri uri, ListingContext context)
        {
            var builder = new UriQueryBuilder();
            builder.Add("comp", "list");

            if (!String.IsNullOrEmpty(context.Prefix)) builder.Add("prefix", context.Prefix);
            if (!String.IsNullOrEmpty(context.Marker)) builder.Add("marker", context.Marker);
            if (context.MaxResults.HasValue && context.MaxResults.Value > 0)
                builder.Add("maxresults", context.MaxResults.Value.ToString(CultureInfo.InvariantCulture));

            return Request.Get(uri, builder, uri.GetBlobStorageRequestVersion());
        }

        /// <summary>
        /// Lists the blobs of one container, flat or (with a delimiter) one level, with snapshots
        /// when asked.
        /// </summary>
        public static HttpWebRequest ListBlobs(Uri uri, ListingContext context)
        {
            var builder = GetContainerUriQueryBuilder();
            builder.Add("comp", "list");

            if (!String.IsNullOrEmpty(context.Prefix)) builder.Add("prefix", context.Prefix);
            if (!String.IsNullOrEmpty(context.Marker)) builder.Add("marker", context.Marker);
            if (!String.IsNullOrEmpty(context.Delimiter)) builder.Add("delimiter", context.Delimiter);
            if (context.IncludeSnapshots) builder.Add("include", "snapshots");
            if (context.MaxResults.HasValue && context.MaxResults.Value > 0)
                builder.Add("maxresults", context.MaxResults.Value.ToString(CultureInfo.InvariantCulture));

            return Request.Get(uri, builder, uri.GetBlobStorageRequestVersion("2012-02-12"));
        }

        public static HttpWebRequest GetAcl(Uri uri)
        {
            var builder = GetContainerUriQueryBuilder();
            builder.Add("comp", "acl");

            return Request.Get(uri, builder, uri.GetBlobStorageRequestVersion("2012-02-12"));
        }

        /// <summary>
        /// Private access sends no x-ms-blob-public-access header; stream stays null when there
        /// are no stored access policies.
        /// </summary>
        public static HttpWebRequest SetAcl(Uri uri, ContainerPermissions permissions, out Stream stream)
        {
            var builder = GetContainerUriQueryBuilder();
            builder.Add("comp", "acl");

            var request = Request.Put(uri, builder, uri.GetBlobStorageRequestVersion("2012-02-12"));

            if (permissions.PublicAccess != ContainerAccessControl.Private)
            {
                request.Headers.Add("x-ms-blob-public-access", permissions.PublicAccess.ToString().ToLowerInvariant());
            }

            stream = null;
            if (permissions.SharedAccessPolicies.Count > 0)
            {
                stream = request.GetRequestXml(writer =>
                {
                    writer.WriteStartElement("SignedIdentifiers");

                    foreach (var policy in permissions.SharedAccessPolicies)
                    {
                        writer.WriteStartElement("SignedIdentifier");
                        writer.WriteElementString("Id", policy.Id);
                        writer.WriteStartElement("AccessPolicy");
                        writer.WriteElementString("Start", SharedAccessSignatureHelper.GetDateTimeOrEmpty(policy.StartTime));
                        writer.WriteElementString("Expiry", SharedAccessSignatureHelper.GetDateTimeOrEmpty(policy.ExpiryTime));
                        writer.WriteElementString("Permission", SharedAccessSignatureHelper.PermissionsToString(policy.Permissions));
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                });
            }

            return request;
        }

        public static HttpWebRequest GetMetadata(Uri uri)
        {
            var builder = GetContainerUriQueryBuilder();
            builder.Add("comp", "metadata");

            return Request.Head(uri, builder, uri.GetBlobStorageRequestVersion());
        }

        public static HttpWebRequest SetMetadata(Uri uri, NameValueCollection metadata)
        {
            var builder = GetContainerUriQueryBuilder();
            builder.Add("comp", "metadata");

            var request = Request.Put(uri, builder, uri.GetBlobStorageRequestVersion());
            if (metadata != null)
            {
                request.AddMetadata(metadata);
            }

            return request;
        }
    }
}
