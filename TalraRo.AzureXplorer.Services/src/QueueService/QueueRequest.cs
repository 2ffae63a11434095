/*
 * Builds unsent HttpWebRequest objects for queue operations: listing, reading and writing the ACL,
 * create, delete, metadata, and putting, peeking and clearing messages. Each method chooses the
 * query parameters and hands method and header setup to Request. The API version comes from
 * RequestHelper, and the ACL calls pass it an extra version argument. Methods with a body return
 * it through an out stream built by Request.GetRequestXml, which the caller must send with the
 * request.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;

namespace TalraRo.AzureXplorer.Services.QueueService
{
    internal static class QueueRequest
    {
        public static HttpWebRequest List(Uri uri, ListingContext context)
        {
            var builder = new UriQueryBuilder();
            builder.Add("comp", "list");

            // An empty prefix or marker is left off the query rather than sent blank.
            if (!String.IsNullOrEmpty(context.Prefix)) builder.Add("prefix", context.Prefix);
            if (!String.IsNullOrEmpty(context.Marker)) builder.Add("marker", context.Marker);
            // A MaxResults of 0 or less is ignored, so no maxresults parameter is sent.
            if (context.MaxResults != null)
                if (context.MaxResults > 0)
                    builder.Add("maxresults", context.MaxResults.Value.ToString(CultureInfo.InvariantCulture));

            return Request.Get(uri, builder, RequestHelper.GetQueueStorageRequestVersion(uri));
        }

        public static HttpWebRequest GetAcl(Uri uri)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "acl");

            return Request.Get(uri, builder, RequestHelper.GetQueueStorageRequestVersion(uri, "2012-02-12"));
        }

        public static HttpWebRequest SetAcl(Uri uri, QueuePermissions permissions, out Stream stream)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "acl");

            HttpWebRequest request = Request.Put(uri, builder, RequestHelper.GetQueueStorageRequestVersion(uri, "2012-02-12"));

            // With no policies, stream stays null and the PUT keeps the ContentLength of 0 set by
            // Request.Put, so the request goes out with no body.
            stream = null;
            if (permissions.SharedAccessPolicies.Count > 0)
            {
                // Each policy becomes one SignedIdentifier holding an Id and an AccessPolicy with
                // Start, Expiry and Permission. This is the same shape the Permissions classes
                // parse back.
                stream = Request.GetRequestXml(request, writer =>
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

        public static HttpWebRequest Delete(Uri uri)
        {
            return Request.Delete(uri, null, RequestHelper.GetQueueStorageRequestVersion(uri));
        }

        public static HttpWebRequest Create(Uri uri)
        {
            return Request.Put(uri, null, RequestHelper.GetQueueStorageRequestVersion(uri));
        }

        public static HttpWebRequest PutMessage(Uri uri, string message, TimeSpan timeToLive, out Stream stream)
        {
            var builder = new UriQueryBuilder();
            // TotalSeconds is a double written in invariant culture. Seven days gives "604800",
            // and 1.5 seconds would give "1.5".
            builder.Add("messagettl", timeToLive.TotalSeconds.ToString(CultureInfo.InvariantCulture));

            // Messages are addressed under the queue path plus /messages. For example, /myqueue/
            // trims to /myqueue and becomes /myqueue/messages, so a trailing slash in uri makes no
            // difference.
            var request = Request.Post(new Uri(uri, String.Join("/", uri.AbsolutePath.TrimEnd('/'), "messages")), builder, RequestHelper.GetQueueStorageRequestVersion(uri));

            stream = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("QueueMessage");
                // The text is sent as its UTF-8 bytes in Base64, so "hi" goes out as "aGk=".
                writer.WriteElementString("MessageText", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(message)));
                writer.WriteEndElement();
            });

            return request;
        }

        public static HttpWebRequest Clear(Uri uri)
        {
            // This is a DELETE on the messages path, not on the queue itself as Delete does.
            var request = Request.Delete(new Uri(uri, String.Join("/", uri.AbsolutePath.TrimEnd('/'), "messages")), null, RequestHelper.GetQueueStorageRequestVersion(uri));

            return request;
        }

        public static HttpWebRequest Peek(Uri uri, int? numOfMessages)
        {
            var builder = new UriQueryBuilder();
            builder.Add("peekonly", "true");
            // Without a count, numofmessages is left out of the query.
            if (numOfMessages != null)
                builder.Add("numofmessages", numOfMessages.Value.ToString(CultureInfo.InvariantCulture));

            var request = Request.Get(new Uri(uri, String.Join("/", uri.AbsolutePath.TrimEnd('/'), "messages")), builder, RequestHelper.GetQueueStorageRequestVersion(uri));

            return request;
        }

        public static HttpWebRequest GetMetadata(Uri uri)
        {
            var builder = new UriQueryBuilder();
            builder.Add("comp", "metadata");

            // Metadata is read with HEAD, so the result arrives only in response headers.
            return Request.Head(uri, builder, RequestHelper.GetQueueStorageRequestVersion(uri));
        }

        public static HttpWebRequest SetMetadata(Uri uri, System.Collections.Specialized.NameValueCollection metadata)
        {
            var builder = new UriQueryBuilder();
            builder.Add("comp", "metadata");

            var request = Request.Put(uri, builder, RequestHelper.GetQueueStorageRequestVersion(uri));

            // A null collection sends the PUT with no metadata headers.
            if (metadata != null)
                Request.AddMetadata(request, metadata);

            return request;
        }
    }
}
