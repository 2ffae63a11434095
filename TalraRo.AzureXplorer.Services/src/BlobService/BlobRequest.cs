/*
 * Builds configured HttpWebRequest objects for blob operations: uploading blocks and pages,
 * committing block lists, reading ranges, copying, snapshotting and deleting. Each public method
 * collects its query values, typically a comp value plus an optional snapshot, in a
 * UriQueryBuilder. It passes them to Request.Put, Get, Head or Delete with the version from
 * GetBlobStorageRequestVersion, then adds the operation's headers and returns the request.
 * AddBlobProperties is shared by creation, block-list commit and property updates, and
 * PutBlockList also hands back its XML body stream.
 */
using System;
using System.Net;
using System.Text;
using System.Globalization;
using System.Collections.Specialized;
using System.IO;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    internal static class BlobRequest
    {
        /// <summary>
        /// Adds the snapshot query value only when a time is given; it is converted to UTC first,
        /// so a local time and its UTC equivalent produce the same value.
        /// </summary>
        static void AddSnapshot(UriQueryBuilder builder, DateTime? snapshot)
        {
            if (snapshot != null)
            {
                builder.Add("snapshot", snapshot.Value.ToUniversalTime().DateTimeToSnapshotString());
            }
        }

        /// <summary>
        /// Each of content type, encoding, language and cache control becomes an x-ms-blob-* header
        /// only when non-empty; properties itself must not be null, and ContentMD5 is not sent
        /// here.
        /// </summary>
        static void AddBlobProperties(HttpWebRequest request, BlobProperties properties)
        {
            if (!String.IsNullOrEmpty(properties.ContentType))
            {
                request.Headers.Add("x-ms-blob-content-type", properties.ContentType);
            }

            if (!String.IsNullOrEmpty(properties.ContentEncoding))
            {
                request.Headers.Add("x-ms-blob-content-encoding", properties.ContentEncoding);
            }

            if (!String.IsNullOrEmpty(properties.ContentLanguage))
            {
                request.Headers.Add("x-ms-blob-content-language", properties.ContentLanguage);
            }

            if (!String.IsNullOrEmpty(properties.CacheControl))
            {
                request.Headers.Add("x-ms-blob-cache-control", properties.CacheControl);
            }
        }

        /// <summary>
        /// Builds a PUT for either a whole-blob upload or one block. For example, null properties,
        /// block id "b1" and length 4096 give ?comp=block&amp;blockid=b1, ContentLength 4096 and no
        /// blob-type header.
        /// </summary>
        public static HttpWebRequest Create(Uri uri, BlobProperties properties, string blockId, long length)
        {
            UriQueryBuilder builder = new UriQueryBuilder();

            // Null properties are treated as a block blob.
            bool isPageBlob = properties != null && properties.BlobType == BlobType.PageBlob;

            if (!String.IsNullOrEmpty(blockId) && !isPageBlob)
            {
                builder.Add("comp", "block");
                builder.Add("blockid", blockId);
            }

            HttpWebRequest request = Request.Put(uri, builder, uri.GetBlobStorageRequestVersion());

            // A page blob's size goes in a header instead of a request body, so ContentLength is
            // set only for block blobs.
            if (isPageBlob)
            {
                request.Headers.Add("x-ms-blob-content-length", length.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                request.ContentLength = length;
            }

            // Only the request without a block id carries the blob type and stored properties; a
            // block upload carries just its content MD5 when one is supplied.
            if (String.IsNullOrEmpty(blockId))
            {
                request.Headers.Add("x-ms-blob-type", isPageBlob ? "PageBlob" : "BlockBlob");

                if (properties != null)
                {
                    AddBlobProperties(request, properties);
                }
            }
            else if (properties != null && !String.IsNullOrEmpty(properties.ContentMD5))
            {
                request.Headers.Add("Content-MD5", properties.ContentMD5);
            }

            return request;
        }

        /// <summary>
        /// Resizes a blob by sending the new length on a comp=properties PUT.
        /// </summary>
        public static HttpWebRequest SetLength(Uri uri, long length)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "properties");

            HttpWebRequest request = Request.Put(uri, builder, uri.GetBlobStorageRequestVersion());
            request.Headers.Add("x-ms-blob-content-length", length.ToString());

            return request;
        }

        public static HttpWebRequest GetPageList(Uri uri, DateTime? snapshot)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "pagelist");
            AddSnapshot(builder, snapshot);

            return Request.Get(uri, builder, uri.GetBlobStorageRequestVersion());
        }

        /// <summary>
        /// The range is inclusive at both ends, so offset 512 and length 1024 give bytes=512-1535,
        /// matching ContentLength.
        /// </summary>
        public static HttpWebRequest PutPage(Uri uri, long offset, long length, string contentMd5)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "page");

            HttpWebRequest request = Request.Put(uri, builder, uri.GetBlobStorageRequestVersion());
            request.ContentLength = length;
            request.Headers.Add("x-ms-page-write", "update");
            request.Headers.Add("x-ms-range", String.Format("bytes={0}-{1}", offset, offset + length - 1));

            if (!String.IsNullOrEmpty(contentMd5))
            {
                request.Headers.Add("Content-MD5", contentMd5);
            }

            return request;
        }

        /// <summary>
        /// The body is a BlockList element with one Latest element per id, in the order of blocks,
        /// which must not be null; properties, when given, are applied in the same request, and the
        /// body stream comes back through stream.
        /// </summary>
        public static HttpWebRequest PutBlockList(Uri uri, BlobProperties properties, string[] blocks, out Stream stream)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "blocklist");

            HttpWebRequest request = Request.Put(uri, builder, uri.GetBlobStorageRequestVersion());
            if (properties != null)
            {
                AddBlobProperties(request, properties);
            }

            stream = request.GetRequestXml(writer =>
            {
                writer.WriteStartElement("BlockList");

                foreach (string block in blocks)
                    writer.WriteElementString("Latest", block);

                writer.WriteEndElement();
            });

            return request;
        }

        /// <summary>
        /// The blocklisttype value is the BlockListType member name in lower case; a snapshot time
        /// selects that snapshot's list.
        /// </summary>
        public static HttpWebRequest GetBlockList(Uri uri, DateTime? snapshot, BlockListType blockListType)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "blocklist");
            builder.Add("blocklisttype", blockListType.ToString().ToLowerInvariant());
            AddSnapshot(builder, snapshot);

            HttpWebRequest request = Request.Get(uri, builder, uri.GetBlobStorageRequestVersion());
            return request;
        }

        /// <summary>
        /// Passes no ETag and -1 for location and length, so the whole blob is requested with no
        /// If-Match or range header.
        /// </summary>
        public static HttpWebRequest GetChunked(Uri uri, DateTime? snapshot)
        {
            return GetChunked(uri, snapshot, null, -1, -1);
        }

        public static HttpWebRequest Get(Uri uri, DateTime? snapshot)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            AddSnapshot(builder, snapshot);

            return Request.Get(uri, builder, uri.GetBlobStorageRequestVersion());
        }

        /// <summary>
        /// If-Match is added only when no snapshot is given. A range needs both location and nBytes
        /// non-negative and is inclusive: location 0 and nBytes 4194304 give bytes=0-4194303, with
        /// the range's MD5 requested.
        /// </summary>
        public static HttpWebRequest GetChunked(Uri uri, DateTime? snapshot, string eTagIfMatch, long location, long nBytes)
        {
            HttpWebRequest request = BlobRequest.Get(uri, snapshot);

            if (!String.IsNullOrEmpty(eTagIfMatch) && snapshot == null)
            {
                request.Headers.Add("If-Match", eTagIfMatch);
            }

            if (location >= 0 && nBytes >= 0)
            {
                request.Headers.Add("x-ms-range",
                    String.Format(CultureInfo.InvariantCulture,
                        "bytes={0}-{1}", location, location + nBytes - 1));
                request.Headers.Add("x-ms-range-get-content-md5", "true");
            }

            return request;
        }

        /// <summary>
        /// Metadata is read with a HEAD request and a comp=metadata query.
        /// </summary>
        public static HttpWebRequest GetMetadata(Uri uri)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "metadata");

            return Request.Head(uri, builder, uri.GetBlobStorageRequestVersion());
        }

        /// <summary>
        /// Null metadata yields a comp=metadata PUT with no metadata headers added.
        /// </summary>
        public static HttpWebRequest SetMetadata(Uri uri, NameValueCollection metadata)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "metadata");

            HttpWebRequest request = Request.Put(uri, builder, uri.GetBlobStorageRequestVersion());
            if (metadata != null)
            {
                request.AddMetadata(metadata);
            }

            return request;
        }

        public static HttpWebRequest Snapshot(Uri uri)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "snapshot");

            return Request.Put(uri, builder, uri.GetBlobStorageRequestVersion());
        }

        /// <summary>
        /// Uses a plain HEAD with no query, passing an explicit version string to
        /// GetBlobStorageRequestVersion.
        /// </summary>
        public static HttpWebRequest GetProperties(Uri uri)
        {
            return Request.Head(uri, null, uri.GetBlobStorageRequestVersion("2012-02-12"));
        }

        /// <summary>
        /// properties must not be null, since AddBlobProperties reads it without a check.
        /// </summary>
        public static HttpWebRequest SetProperties(Uri uri, BlobProperties properties)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "properties");

            HttpWebRequest request = Request.Put(uri, builder, uri.GetBlobStorageRequestVersion());
            AddBlobProperties(request, properties);
            return request;
        }

        /// <summary>
        /// The copy source is the full source blob URI, then '?', then sharedAccessSignature, so
        /// the signature must come without a leading '?'.
        /// </summary>
        public static HttpWebRequest ExtendedCopy(Uri uri, IStorageAccount account, string containerName, 
            string blobName, string sharedAccessSignature)
        {
            HttpWebRequest request = Request.Put(uri, null, uri.GetBlobStorageRequestVersion("2012-02-12"));
            Uri sourceBlob = UriHelper.ConstructBlobUri(account, containerName, blobName);

            string sourceBlobUrl = String.Format("{0}?{1}", sourceBlob, sharedAccessSignature);
            request.Headers.Add("x-ms-copy-source", sourceBlobUrl);

            return request;
        }

        /// <summary>
        /// Identifies the copy by copyId under comp=copy and asks for it to be aborted through
        /// x-ms-copy-action.
        /// </summary>
        public static HttpWebRequest AbortExtendedCopy(Uri uri, string copyId)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "copy");
            builder.Add("copyid", copyId);

            HttpWebRequest request = Request.Put(uri, builder, uri.GetBlobStorageRequestVersion("2012-02-12"));
            request.Headers.Add("x-ms-copy-action", "abort");

            return request;
        }
        
        /// <summary>
        /// The source is /account/container/blob; EscapeUriString leaves '#' and '?' unescaped, so
        /// they are escaped by hand to stay inside the name: "a b#1" becomes "a%20b%231". A
        /// snapshot time is appended as a query.
        /// </summary>
        public static HttpWebRequest Copy(Uri uri, string accountName, string containerName, string blobName, DateTime? snapshot)
        {
            HttpWebRequest request = Request.Put(uri, null, uri.GetBlobStorageRequestVersion());

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("/{0}/{1}/{2}", accountName, containerName, Uri.EscapeUriString(blobName).Replace("#", "%23").Replace("?", "%3F"));
            if (snapshot != null)
            {
                sb.Append("?");
                sb.Append("snapshot");
                sb.Append("=");
                sb.Append(snapshot.Value.ToUniversalTime().DateTimeToSnapshotString());
            }

            request.Headers.Add("x-ms-copy-source", sb.ToString());

            return request;
        }

        /// <summary>
        /// Any option other than None is sent by its enum member name in x-ms-delete-snapshots;
        /// None sends no header.
        /// </summary>
        public static HttpWebRequest Delete(Uri uri, DateTime? snapshot, DeleteSnapshotsOption deleteSnapshotsOption)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            AddSnapshot(builder, snapshot);

            HttpWebRequest request = Request.Delete(uri, builder, uri.GetBlobStorageRequestVersion());

            if (deleteSnapshotsOption != DeleteSnapshotsOption.None)
            {
                request.Headers.Add("x-ms-delete-snapshots", deleteSnapshotsOption.ToString());
            }

            return request;
        }
    }
}
