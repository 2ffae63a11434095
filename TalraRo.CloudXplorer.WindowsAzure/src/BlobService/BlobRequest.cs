using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// This class is building requests for a REST web service
    /// </summary>
    internal static class BlobRequest
    {
        /// <summary>
        /// Appends the snapshot query parameter only when a snapshot is given; the time is
        /// converted to UTC first so a local DateTime names the same snapshot the service stored.
        /// </summary>
        private static void AddSnapshot(UriQueryBuilder builder, DateTime? snapshot)
        {
            if (snapshot.HasValue)
            {
                builder.Add("snapshot",
                            DateTimeHelper.DateTimeToSnapshotString(
                                snapshot.Value.ToUniversalTime()));
            }
        }

        /// <summary>
        /// Adds set blob properties headers to a web request object.
        /// </summary>
        /// <param name="request">Request object.</param>
        /// <param name="properties">Blob properties.</param>
        private static void AddBlobProperties(HttpWebRequest request, BlobProperties properties)
        {
            // Each header is sent only for a non-empty value, so an empty string leaves the stored
            // property as the service has it rather than clearing it.
            if (!string.IsNullOrEmpty(properties.ContentType))
            {
                request.Headers.Add("x-ms-blob-content-type", properties.ContentType);
            }

            if (!string.IsNullOrEmpty(properties.ContentEncoding))
            {
                request.Headers.Add("x-ms-blob-content-encoding", properties.ContentEncoding);
            }

            if (!string.IsNullOrEmpty(properties.ContentLanguage))
            {
                request.Headers.Add("x-ms-blob-content-language", properties.ContentLanguage);
            }

            if (!string.IsNullOrEmpty(properties.CacheControl))
            {
                request.Headers.Add("x-ms-blob-cache-control", properties.CacheControl);
            }
        }

        /// <summary>
        /// Constructs a web request to put a new blob.
        /// </summary>
        public static HttpWebRequest Create(Uri uri, BlobProperties properties, string blockId, long length)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            // A null properties object is treated as a block blob.
            bool pageBlob = properties != null && properties.BlobType == BlobType.PageBlob;

            // When specifying a block ID, the comp=block query parameter must
            // be set. A block ID should not be set for a page blob.
            if (!string.IsNullOrEmpty(blockId) && !pageBlob)
            {
                builder.Add("comp", "block");
                builder.Add("blockid", blockId);
            }

            // The query is fully built before the request is created, so comp=block and blockid
            // must be added above this line.
            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            // For a page blob the request body stays empty and the blob size travels in a header;
            // for a block blob or block the length is the body length.
            if (pageBlob)
            {
                // a page blob is created with empty content, the size is 
                // specified with the x-ms-blob-content-length header.
                request.Headers.Add("x-ms-blob-content-length", length.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                request.ContentLength = length;
            }

            // A content type, content encoding, content language, or cache control
            // can be set on the blob. These headers must be omitted if invoked
            // as part of a Put Block operation.
            if (string.IsNullOrEmpty(blockId))
            {
                // Only a whole-blob put states the blob type and properties; a Put Block request
                // carries neither.
                request.Headers.Add("x-ms-blob-type", pageBlob? "PageBlob" : "BlockBlob");

                // If properties are specified, apply them.
                if (properties != null)
                {
                    AddBlobProperties(request, properties);
                }
            }
            else if (properties != null && !string.IsNullOrEmpty(properties.ContentMD5))
            {
                request.Headers.Add(HttpRequestHeader.ContentMd5, properties.ContentMD5);
            }
            return request;
        }

        public static HttpWebRequest GetPageList(Uri uri, DateTime? snapshot)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "pagelist");
            AddSnapshot(builder, snapshot);
            HttpWebRequest request = Request.Get(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            return request;
        }

        public static HttpWebRequest PutPage(Uri uri, long offset, long length, string contentMd5)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "page");
            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            request.ContentLength = length;
            request.Headers.Add("x-ms-page-write", "update");
            // The range end is inclusive: offset 512 with length 512 gives bytes=512-1023. A
            // length of zero would give an end below the start.
            request.Headers.Add("x-ms-range", string.Format("bytes={0}-{1}", offset, offset + length - 1));

            if (!string.IsNullOrEmpty(contentMd5))
            {
                request.Headers.Add("Content-MD5", contentMd5);
            }
            return request;
        }

        public static HttpWebRequest PutBlockList(Uri uri, BlobProperties properties, string[] blocks, out System.IO.Stream stream)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "blocklist");
            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            if (properties != null)
            {
                AddBlobProperties(request, properties);
            }

            // The block list body is written as XML and handed back through the out stream; every
            // ID is sent as Latest, and the order of the array is the order of blocks in the
            // committed blob.
            stream = Request.GetRequestXml(request, writer =>
                    {
                        writer.WriteStartElement("BlockList");

                        foreach (string block in blocks)
                        {
                            writer.WriteElementString("Latest", block);
                        }

                        writer.WriteEndElement();
                    });

            return request;
        }

        public static HttpWebRequest GetBlockList(Uri uri, DateTime? snapshot, BlockListType blockListType)
        {
            UriQueryBuilder builder = new UriQueryBuilder();

            // Construct the URI.
            builder.Add("comp", "blocklist");
            // The enum name is lowercased to form the query value, so enum member names must match
            // the service values apart from case.
            builder.Add("blocklisttype", blockListType.ToString().ToLowerInvariant());

            AddSnapshot(builder, snapshot);

            // Create the request.
            HttpWebRequest request = Request.Get(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            return request;
        }

        /// <summary>
        /// Constructs a web request to download the specified blob or snapshot.
        /// </summary>
        public static HttpWebRequest GetChunked(Uri uri, DateTime? snapshot)
        {
            // Passing -1 for offset and count skips the range headers, so the whole blob or
            // snapshot is requested.
            return GetChunked(uri, snapshot, null, -1, -1);
        }

        /// <summary>
        /// Constructs a web request to return metadata and properties for the blob.
        /// </summary>
        public static HttpWebRequest Get(Uri uri, DateTime? snapshot)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            AddSnapshot(builder, snapshot);
            HttpWebRequest request = Request.Get(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            return request;
        }

        public static HttpWebRequest GetChunked(Uri uri, DateTime? snapshot, string eTagIfMatch, long location, long nBytes)
        {
            HttpWebRequest request = Get(uri, snapshot);
            // The If-Match condition is only sent for the base blob, never when reading a
            // snapshot.
            if (!string.IsNullOrEmpty(eTagIfMatch) && !snapshot.HasValue)
            {
                request.Headers.Add(HttpRequestHeader.IfMatch, eTagIfMatch);
            }
            // Both offset and count must be non-negative to request a range. Reading 100 bytes
            // from offset 0 gives bytes=0-99, and the service is also asked for the MD5 of that
            // range.
            if (location >= 0 && nBytes >= 0)
            {
                request.Headers.Add("x-ms-range", string.Format(CultureInfo.InvariantCulture, "bytes={0}-{1}", location, location + nBytes - 1));
                request.Headers.Add("x-ms-range-get-content-md5", "true");
            }

            return request;
        }

        /// <summary>
        /// Constructs a web request to return the user-defined
        /// metadata for the blob or snapshot by specifying the 
        /// following query string: ?comp=metadata.
        /// </summary>
        public static HttpWebRequest GetMetadata(Uri uri)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "metadata");
            HttpWebRequest request = Request.Head(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            return request;
        }

        /// <summary>
        /// Constructs a web request to set the metadata for a blob or snapshot by 
        /// specifying the following query string: ?comp=metadata. 
        /// </summary>
        public static HttpWebRequest SetMetadata(Uri uri, NameValueCollection metadata)
        {
            UriQueryBuilder builder = new UriQueryBuilder();

            builder.Add("comp", "metadata");

            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            // A null collection sends no metadata headers.
            if (metadata != null)
            {
                Request.AddMetadata(request, metadata);
            }

            return request;
        }

        public static HttpWebRequest Snapshot(Uri uri)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "snapshot");
            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            return request;
        }

        /// <summary>
        /// Constructs a web request to return metadata and system properties 
        /// for the specified blob or snapshot.
        /// </summary>
        public static HttpWebRequest GetProperties(Uri uri)
        {
            // This request passes an explicit version string to the version helper, unlike the
            // plain Get, which passes none.
            HttpWebRequest request = Request.Head(uri, null,
                RequestHelper.GetBlobStorageRequestVersion(uri, "2012-02-12"));

            return request;
        }

        /// <summary>
        /// Constructs a web request to set blob properties.
        /// </summary>
        public static HttpWebRequest SetProperties(Uri uri, BlobProperties properties)
        {
            UriQueryBuilder builder = new UriQueryBuilder();

            // When specifying a properties, the comp=properties query parameter must
            // be set.
            builder.Add("comp", "properties");

            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            // properties must not be null here; it is dereferenced without a check.
            AddBlobProperties(request, properties);
            return request;
        }

        /// <summary>
        /// Constructs a web request to start a copy job on storage
        /// </summary>
        public static HttpWebRequest ExtendedCopy(Uri uri, IStorageAccount account, string containerName, string blobName, DateTime? snapshot, string sharedAccessSignature)
        {
            HttpWebRequest request = Request.Put(uri, null,
                RequestHelper.GetBlobStorageRequestVersion(uri, "2012-02-12"));

            Uri copySourceUri = UriHelper.CreateRequestUri(account, containerName, blobName);

            // The source is an absolute URI with the shared access signature as its query, so the
            // copy can read from the source account.
            string copySourceUriString = string.Format("{0}?{1}", copySourceUri, sharedAccessSignature);

            // The snapshot is appended with '&', which assumes the signature already opened the
            // query after '?'.
            if (snapshot.HasValue)
            {
                copySourceUriString += "&snapshot=" + DateTimeHelper.DateTimeToSnapshotString(snapshot.Value.ToUniversalTime());
            }

            request.Headers.Add("x-ms-copy-source", copySourceUriString);
            return request;
        }

        public static HttpWebRequest AcquireLease(Uri uri, int duration)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "lease");
            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri, "2012-02-12"));
            request.Headers.Add("x-ms-lease-action", "acquire");
            // The duration is formatted with the current culture, unlike the range headers, which
            // use the invariant culture.
            request.Headers.Add("x-ms-lease-duration", duration.ToString());
            return request;
        }

        public static HttpWebRequest BreakLease(Uri uri)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "lease");
            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri, "2012-02-12"));
            request.Headers.Add("x-ms-lease-action", "break");
            // A break period of zero ends the lease at once rather than letting it run out.
            request.Headers.Add("x-ms-lease-break-period", "0");
            return request;
        }

        public static HttpWebRequest ReleaseLease(Uri uri, string leaseId)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "lease");
            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri, "2012-02-12"));
            request.Headers.Add("x-ms-lease-action", "release");
            request.Headers.Add("x-ms-lease-id", leaseId);
            return request;
        }

        public static HttpWebRequest AbortExtendedCopy(Uri uri, string copyId)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "copy");
            // The copy ID names the pending copy job to abort.
            builder.Add("copyid", copyId);
            HttpWebRequest request = Request.Put(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri, "2012-02-12"));
            request.Headers.Add("x-ms-copy-action", "abort");
            return request;
        }

        /// <summary>
        /// Constructs a web request to copy a blob from a source URI to
        /// a destination URI.
        /// </summary>
        public static HttpWebRequest Copy(Uri uri, string accountName, string containerName, string blobName, DateTime? snapshot)
        {
            HttpWebRequest request = Request.Put(uri, null,
                RequestHelper.GetBlobStorageRequestVersion(uri));

            StringBuilder copySource = new StringBuilder();
            // This form of copy source is an account-relative path with only the blob name
            // escaped, not an absolute URI.
            copySource.AppendFormat("/{0}/{1}/{2}", accountName, containerName, Uri.EscapeUriString(blobName).Replace("#", "%23").Replace("?", "%3F"));
            if (snapshot.HasValue)
            {
                copySource.Append("?");
                copySource.Append("snapshot");
                copySource.Append("=");
                copySource.Append(DateTimeHelper.DateTimeToSnapshotString(snapshot.Value.ToUniversalTime()));
            }

            request.Headers.Add("x-ms-copy-source", copySource.ToString());

            return request;
        }

        /// <summary>
        /// Constructs a web request to delete the blob, along with any metadata it contains.
        /// </summary>
        public static HttpWebRequest Delete(Uri uri, DateTime? snapshot, DeleteSnapshotsOption deleteSnapshotsOption)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            AddSnapshot(builder, snapshot);

            HttpWebRequest request = Request.Delete(uri, builder,
                RequestHelper.GetBlobStorageRequestVersion(uri));
            if (deleteSnapshotsOption != DeleteSnapshotsOption.None)
            {
                // The enum name is sent as the header value as is, so member names must match the
                // service values. None omits the header entirely.
                request.Headers.Add("x-ms-delete-snapshots", deleteSnapshotsOption.ToString());
            }

            return request;
        }
    }
}
