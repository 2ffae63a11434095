/*
 * Builds unsent HttpWebRequest objects for the container-level blob storage operations: create,
 * delete, list blobs, list containers, get and set the access list, and get and set metadata. Each
 * method starts from a query builder and adds the comp value for the operation. It then hands the
 * URI, the query and a request version from RequestHelper to the Request helper for the HTTP verb.
 * Every method except List adds restype=container through GetContainerUriQueryBuilder, and the
 * caller sends the request and parses the reply, for example through ContainerResponse.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    static class ContainerRequest
    {
        private static UriQueryBuilder GetContainerUriQueryBuilder()
        {
            UriQueryBuilder queryBuilder = new UriQueryBuilder();
            queryBuilder.Add("restype", "container");

            return queryBuilder;
        }

        public static HttpWebRequest Delete(Uri uri)
        {
            UriQueryBuilder queryBuilder = GetContainerUriQueryBuilder();

            HttpWebRequest request = Request.Delete(uri, queryBuilder,
                RequestHelper.GetBlobStorageRequestVersion(uri));
            return request;
        }

        public static HttpWebRequest Create(Uri uri)
        {
            var queryBuilder = GetContainerUriQueryBuilder();

            HttpWebRequest request = Request.Put(uri, queryBuilder,
                RequestHelper.GetBlobStorageRequestVersion(uri));
            return request;
        }

        /// <summary>
        /// Query values are added only when set, but Prefix, Marker and Delimiter are tested
        /// against null only, so an empty string is still sent as an empty parameter. This is the
        /// only method here that passes an explicit version string to GetBlobStorageRequestVersion.
        /// </summary>
        public static HttpWebRequest ListBlobs(Uri uri, ListingContext context)
        {
            UriQueryBuilder queryBuilder = GetContainerUriQueryBuilder();
            queryBuilder.Add("comp", "list");

            if (context.Prefix != null)
            {
                queryBuilder.Add("prefix", context.Prefix);
            }

            if (context.Marker != null)
            {
                queryBuilder.Add("marker", context.Marker);
            }

            if (context.Delimiter != null)
            {
                queryBuilder.Add("delimiter", context.Delimiter);
            }

            // The include value joins the set flags with commas: both flags give
            // include=snapshots,metadata and one flag gives just that word. Flags other than these
            // two add nothing, which the length check below covers.
            if (context.Includes != ListingInclude.None)
            {
                StringBuilder builder = new StringBuilder();
                if (context.Includes.HasFlag(ListingInclude.IncludeSnapshots))
                {
                    builder.Append("snapshots");
                }

                if (context.Includes.HasFlag(ListingInclude.IncludeMetadata))
                {
                    if (builder.Length > 0)
                    {
                        builder.Append(",");
                    }

                    builder.Append("metadata");
                }

                if (builder.Length > 0)
                {
                    queryBuilder.Add("include", builder.ToString());
                }
            }

            // A null, zero or negative MaxResults leaves the parameter out; the count is formatted
            // with the invariant culture so the digits never depend on the user's locale.
            if (context.MaxResults.HasValue && context.MaxResults.Value > 0)
            {
                queryBuilder.Add("maxresults", context.MaxResults.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            HttpWebRequest request = Request.Get(uri, queryBuilder,
                RequestHelper.GetBlobStorageRequestVersion(uri, "2012-02-12"));
            return request;
        }

        /// <summary>
        /// Lists containers rather than blobs, so restype=container is not added; unlike ListBlobs,
        /// this method skips empty Prefix or Marker strings as well as null ones.
        /// </summary>
        public static HttpWebRequest List(Uri uri, ListingContext context)
        {
            UriQueryBuilder queryBuilder = new UriQueryBuilder();
            queryBuilder.Add("comp", "list");

            if (!string.IsNullOrEmpty(context.Prefix))
            {
                queryBuilder.Add("prefix", context.Prefix);
            }

            if (!string.IsNullOrEmpty(context.Marker))
            {
                queryBuilder.Add("marker", context.Marker);
            }

            if (context.MaxResults.HasValue && context.MaxResults.Value > 0)
            {
                queryBuilder.Add("maxresults",
                    context.MaxResults.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            HttpWebRequest request = Request.Get(uri, queryBuilder,
                RequestHelper.GetBlobStorageRequestVersion(uri));
            return request;
        }

        public static HttpWebRequest GetAcl(Uri uri)
        {
            UriQueryBuilder queryBuilder = GetContainerUriQueryBuilder();
            queryBuilder.Add("comp", "acl");

            HttpWebRequest request = Request.Get(uri, queryBuilder,
                RequestHelper.GetBlobStorageRequestVersion(uri));
            return request;
        }

        /// <summary>
        /// The out stream is null when there are no shared access policies; otherwise it holds the
        /// XML body produced by Request.GetRequestXml for the caller to use with the request.
        /// </summary>
        public static HttpWebRequest SetAcl(Uri uri, ContainerPermissions permissions, out Stream stream)
        {
            UriQueryBuilder queryBuilder = GetContainerUriQueryBuilder();
            queryBuilder.Add("comp", "acl");

            HttpWebRequest request = Request.Put(uri, queryBuilder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            // Private access is expressed by leaving the header out; other levels send the
            // lowercase enum name, so Container becomes container.
            if (permissions.PublicAccess != ContainerAccessControl.Private)
            {
                request.Headers.Add("x-ms-blob-public-access", permissions.PublicAccess.ToString().ToLowerInvariant());
            }

            stream = null;
            if (permissions.SharedAccessPolicies.Count > 0)
            {
                stream = Request.GetRequestXml(request, writer =>
                {
                    // Each policy becomes a SignedIdentifier with its Id and an AccessPolicy
                    // holding Start, Expiry and Permission strings from
                    // SharedAccessSignatureHelper.
                    writer.WriteStartElement("SignedIdentifiers");

                    foreach (SharedAccessPolicy policy in permissions.SharedAccessPolicies)
                    {
                        writer.WriteStartElement("SignedIdentifier");

                        writer.WriteElementString("Id", policy.Id);

                        writer.WriteStartElement("AccessPolicy");
                        writer.WriteElementString("Start", SharedAccessSignatureHelper.GetDateTimeOrEmpty(policy.StartTime));
                        writer.WriteElementString("Expiry", SharedAccessSignatureHelper.GetDateTimeOrEmpty(policy.ExpiryTime));
                        writer.WriteElementString("Permission", SharedAccessSignatureHelper.PermissionsToString(
                            policy.Permissions));
                        writer.WriteEndElement();

                        writer.WriteEndElement(); // SignedIdentifier
                    }

                    writer.WriteEndElement(); // SignedIdentifiers
                });
            }

            return request;
        }

        public static HttpWebRequest GetMetadata(Uri uri)
        {
            UriQueryBuilder queryBuilder = GetContainerUriQueryBuilder();
            queryBuilder.Add("comp", "metadata");

            HttpWebRequest request = Request.Head(uri, queryBuilder,
                RequestHelper.GetBlobStorageRequestVersion(uri));
            return request;
        }

        public static HttpWebRequest SetMetadata(Uri uri, NameValueCollection metadata)
        {
            UriQueryBuilder queryBuilder = GetContainerUriQueryBuilder();
            queryBuilder.Add("comp", "metadata");

            HttpWebRequest request = Request.Put(uri, queryBuilder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            // With a null collection Request.AddMetadata is skipped, and the request carries only
            // what Request.Put set.
            if (metadata != null)
            {
                Request.AddMetadata(request, metadata);
            }

            return request;
        }
    }
}
